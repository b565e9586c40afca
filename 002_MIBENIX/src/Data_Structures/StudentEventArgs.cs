/*
 * Event arguments that carry one Student object to event handlers.
 */
using System;

namespace MIBENIX.Data_Structures
{
    public class StudentEventArgs : EventArgs
    {
        public Student Student { get; set; }

        public StudentEventArgs()
        { }
    }
}
