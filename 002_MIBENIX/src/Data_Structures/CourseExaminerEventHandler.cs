/*
 * Handler signature for course examiner events, passing a CourseExaminerEventArgs.
 */
using System.Windows;

namespace MIBENIX.Data_Structures
{
    public delegate void CourseExaminerEventHandler(object sender, CourseExaminerEventArgs e);
}
