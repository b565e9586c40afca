namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// The attendance part of a MarkDistributionSchema; it counts only when Include is set.
    /// </summary>
    public class Attendance
    {
        public bool Include { get; set; }
        /// <summary>
        /// Full attendance marks.
        /// </summary>
        public double Marks { get; set; }
        /// <summary>
        /// Marks attendance counts for in the course total.
        /// </summary>
        public double ConvertTo { get; set; }
        /// <summary>
        /// Attendance marks obtained out of Marks; null when not entered.
        /// </summary>
        public double? MarksObtained { get; set; }

        /// <summary>
        /// MarksObtained scaled from Marks to ConvertTo; null when no marks are entered or
        /// attendance has no full marks.
        /// </summary>
        public double? Converted
        {
            get
            {
                if (MarksObtained == null || Marks == 0)
                    return null;
                return (MarksObtained.Value * ConvertTo) / Marks;
            }
        }

        /// <summary>
        /// Back to "not included", with no marks.
        /// </summary>
        public void Reset()
        {
            Include = false;
            Marks = 0;
            ConvertTo = 0;
            MarksObtained = null;
        }
    }
}
