/*
 * Carries a Course as the payload of an event's arguments.
 */
using System;

namespace MIBENIX.Data_Structures
{
    public class CourseEventArgs : EventArgs
    {
        public Course Course { get; set; }
    }
}
