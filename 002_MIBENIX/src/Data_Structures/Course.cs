namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A course of a degree's course catalogue, one row of courses, identified by CourseID and
    /// Version.
    /// </summary>
    public class Course
    {
        public string CourseID { get; set; }
        public string CourseTitle { get; set; }
        public CourseType CourseType { get; set; }
        public CourseValue CourseValue { get; set; }
        /// <summary>
        /// Name of the degree the course belongs to.
        /// </summary>
        public string Degree { get; set; }
        /// <summary>
        /// Course (curriculum) version of the degree.
        /// </summary>
        public int Version { get; set; }
    }
}
