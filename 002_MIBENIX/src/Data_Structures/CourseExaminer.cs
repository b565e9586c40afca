using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One examiner of an assigned course (one row of course_examiners), either a Teacher or an
    /// ExternalTeacher held in Examiner, like ExamCommitteeMember. IsExternal tells which.
    /// </summary>
    public class CourseExaminer
    {
        public int RefID { get; set; }
        /// <summary>
        /// The examiner's slot in the panel, 1 to 4.
        /// </summary>
        public int ExaminerOrder { get; set; }

        /// <summary>
        /// Must hold an ExternalTeacher when IsExternal is true, and a Teacher otherwise.
        /// </summary>
        public object Examiner { get; set; }
        public bool IsExternal;
        /// <summary>
        /// The DB_Index of the Teacher or ExternalTeacher; the two kinds can share one.
        /// </summary>
        public int TeacherID { get { return IsExternal ? ((ExternalTeacher)Examiner).DB_Index : ((Teacher)Examiner).DB_Index; } }
        public bool IsFinalized;

        // The details row (course_examiners_details); -1 marks a value the row does not hold.
        public int QuestionSetterOrder { get; set; }
        public int EvaluationOrder { get; set; }
        public int EvaluationCount { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Null until the details are loaded.
        /// </summary>
        public CourseExaminerBillingInfo BillingInfo { get; set; }

        /// <summary>
        /// Loads the details row found by RefID; the database creates the row when it is missing.
        /// </summary>
        public void LoadDetails()
        {
            DBClient.LoadCourseExaminerDetails(this);
        }
    }
}
