using System;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Carries the teacher affected by a teacher change event.
    /// </summary>
    public class TeacherEventArgs : EventArgs
    {
        public Teacher Teacher { get; set; }
    }
}
