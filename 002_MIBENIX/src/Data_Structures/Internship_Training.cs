using System;
using System.Collections.Generic;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// An internship or training as one student took part in it (one row of internship_trainings
    /// with that student's remarks), with the other students who took part.
    /// </summary>
    public class Internship_Training
    {
        public int RecordID { get; set; }
        public string Type { get; set; }
        public string Institute { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Remarks { get; set; }
        public List<Student> OtherParticipants { get; set; }
    }
}
