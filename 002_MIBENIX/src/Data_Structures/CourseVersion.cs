/*
 * Holds one numbered version of a course, with its degree and the range of sessions it covers, and
 * shows it by its number.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using LORVOTIA.Extensions;

using MIBENIX.Application_Classes;
using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class CourseVersion
    {
        public int Version { get; set; }
        public string Degree { get; set; }
        public int SessionFrom { get; set; }
        public int SessionTo { get; set; }

        /// <summary>
        /// Gives the display text, e.g. Version 3 yields "Version 3".
        /// </summary>
        public override string ToString()
        {
            return "Version " + Version;
        }
    }
}
