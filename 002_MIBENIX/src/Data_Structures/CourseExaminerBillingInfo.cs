namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// The billing info of a course examiner, kept in course_examiners_details.
    /// </summary>
    public class CourseExaminerBillingInfo : BillingInfo
    {
        public CourseExaminerBillingInfo() : base("course_examiners_details") { }
    }
}
