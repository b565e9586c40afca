namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Enumeration of three possible types of Thesis-Projects. They are: Thesis, Project and Missing.
    /// </summary>
    public enum ThesisProjectTypes
    {
        Thesis,
        Project,
        /// <summary>
        /// Missing is the last member, so the default value is Thesis.
        /// </summary>
        Missing
    }
}
