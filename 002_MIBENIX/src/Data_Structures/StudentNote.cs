/*
 * Holds one note about a student; a new note starts with NoteID -1, no student and empty text.
 */
using System;

namespace MIBENIX.Data_Structures
{
    public class StudentNote
    {
        public int NoteID { get; set; }
        public StudentBasic Student { get; set; }
        public string Note { get; set; }
        public DateTime DateTime { get; set; }
        public DateTime? LastEdited { get; set; }

        public StudentNote()
        {
            this.NoteID = -1;
            this.Student = null;
            this.Note = string.Empty;
        }
    }
}
