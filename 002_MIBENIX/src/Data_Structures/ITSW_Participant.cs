namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One student taking part in an internship or training (one row of
    /// internship_trainings_participants), with the remarks on that student.
    /// </summary>
    public class ITSW_Participant
    {
        /// <summary>
        /// The ID of the internship or training, shared by all its participants.
        /// </summary>
        public int RecordID { get; set; }
        public Student Student { get; set; }
        public string Remarks { get; set; }
    }
}
