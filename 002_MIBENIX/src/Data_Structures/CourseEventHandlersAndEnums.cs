/*
 * Declares handler signatures for course added, edited and deleted events taking CourseEventArgs,
 * plus three course enums, of which CourseType carries display text in Description attributes. In
 * each enum the first member is the default, so an unset CourseType is Theory and an unset
 * CourseValue is Major, not Unknown.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data.SqlClient;

namespace MIBENIX.Data_Structures
{
    public delegate void CourseAddedEventHandler(object sender, CourseEventArgs e);
    public delegate void CourseEditedEventHandler(object sender, CourseEventArgs e);
    public delegate void CourseDeletedventHandler(object sender, CourseEventArgs e);

    public enum CourseCompletionStates
    {
        Completed,
        Incomplete,
        Failed
    }
    
    public enum CourseType
    {
        [Description("Theory")] Theory,
        [Description("Lab")] Lab,
        [Description("Viva voce")] VivaVoce,
        [Description("Thesis / Project")] ThesisProject,
        [Description("Fieldwork / Training")] FieldWork,
        [Description("Unknown")] Unknown
    }

    public enum CourseValue
    {
        Major,
        Minor,
        Unknown
    }
}
