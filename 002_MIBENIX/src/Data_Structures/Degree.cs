using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A degree programme, one row of degrees, keyed by DegreeName.
    /// </summary>
    public class Degree
    {
        private static readonly Degree _Any = new Degree();
        /// <summary>
        /// Stands for "any degree" where a degree filter is taken; compared by reference.
        /// </summary>
        public static Degree Any
        {
            get { return _Any; }
        }

        public string DegreeName { get; set; }
        /// <summary>
        /// Replaces {degree} in the student ID format.
        /// </summary>
        public string DegreeIdentifier { get; set; }
        public string DegreeLevel { get; set; }
        public string DegreeType { get; set; }
        public string FullDegreeTitle { get; set; }
        public string AbbreviatedDegreeTitle { get; set; }
        public int MinimumCreditsRequired { get; set; }
        public string MediumOfInstruction { get; set; }
        public bool MayHaveMultipleBatchesPerYear { get; set; }
        /// <summary>
        /// True once the degree was found in the database.
        /// </summary>
        public bool IsValid { get; set; }

        public Degree() { }

        /// <summary>
        /// Loads the degree with this name; IsValid stays false when there is none.
        /// </summary>
        public Degree(string degree_name)
        {
            this.DegreeName = degree_name;
            DBClient.LoadDegreeInfo(this);
        }
    }
}
