namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One row of year_droppers_records: the batch a student dropped to and the terms dropped.
    /// </summary>
    public class YearDroppingRecord
    {
        public int ID { get; set; }
        public Batch Batch { get; set; }
        public int TermFrom { get; set; }
        public int TermTo { get; set; }
        public string DroppingReason { get; set; }
    }
}
