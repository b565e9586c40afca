/*
 * Event data that carries a single Degree to event handlers.
 */
using System;

namespace MIBENIX.Data_Structures 
{
    public class DegreeEventArgs : EventArgs
    {
        public Degree Degree { get; set; }
    }
}
