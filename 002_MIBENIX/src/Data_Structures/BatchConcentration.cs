namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A concentration (specialisation track) of a batch, one row of batches_concentrations.
    /// </summary>
    public class BatchConcentration
    {
        public int ConcentrationID { get; set; }
        public int BatchID { get; set; }
        public string ConcentrationName { get; set; }
        public string Description { get; set; }
    }
}
