namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// The billing info of an exam committee member, kept in exam_committee_member_details.
    /// </summary>
    public class ExamCommitteeMemberBillingInfo : BillingInfo
    {
        public ExamCommitteeMemberBillingInfo() : base("exam_committee_member_details") { }
    }
}
