/*
 * Handler signatures for degree added, edited and deleted events using DegreeEventArgs, plus
 * department-kind and exam-attendance enums whose defaults are Department and Regular.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIBENIX.Data_Structures
{
    public delegate void DegreeAddedEventHandler(object sender, DegreeEventArgs e);
    public delegate void DegreeEditedEventHandler(object sender, DegreeEventArgs e);
    public delegate void DegreeDeletedventHandler(object sender, DegreeEventArgs e);
    
    public enum DepartmentTypes
    {
        Department,
        Institute,
        School
    }

    public enum ExamAttendanceTypes
    {
        Regular,
        Backlog,
        Improvement,
        Unattended
    }

}
