namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One row of previous_academic_records: a certificate a student earned before admission.
    /// </summary>
    public class AcademicRecord
    {
        /// <summary>
        /// Id of the row; set by DBClient.AddPreviousAcademicRecord.
        /// </summary>
        public int RecordID { get; set; }
        /// <summary>
        /// DB index of the student.
        /// </summary>
        public int StudentID { get; set; }
        public string Certificate { get; set; }
        public string Board { get; set; }
        public string PassYear { get; set; }
        public string Result { get; set; }
        public string Remarks { get; set; }
    }
}
