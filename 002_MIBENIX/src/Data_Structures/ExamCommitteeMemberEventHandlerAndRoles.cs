/*
 * Exam committee member event handler signature and the two committee roles, defaulting to
 * Chairman.
 */
using System.Windows;

namespace MIBENIX.Data_Structures
{
    public delegate void ExamCommitteeMemberEventHandler(object sender, ExamCommitteeMemberEventArgs e);

    public enum ExamCommitteeMemberRoles
    {
        Chairman,
        Member
    }
}
