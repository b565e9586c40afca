using System;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Carries the external teacher affected by an external teacher change event.
    /// </summary>
    public class ExternalTeacherEventArgs : EventArgs
    {
        public ExternalTeacher ExternalTeacher { get; set; }
    }
}
