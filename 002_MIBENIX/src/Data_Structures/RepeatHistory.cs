namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One row of backlog_history: a course a student repeated and the batch it was attended
    /// with.
    /// </summary>
    public class RepeatHistory
    {
        public int ID { get; set; }
        public int StudentID { get; set; }
        public string CourseID { get; set; }
        public string RepeatType { get; set; }
        /// <summary>
        /// Id of the batch the course was re-attended with (backlogged_with).
        /// </summary>
        public int AttendedWith { get; set; }
        public string Remarks { get; set; }
    }
}
