/*
 * Handler signatures for external teacher additions, edits and deletions, each passing the
 * affected teacher in ExternalTeacherEventArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIBENIX.Data_Structures
{
    public delegate void ExternalTeacherAddedEventHandler(object sender, ExternalTeacherEventArgs e);
    public delegate void ExternalTeacherEditedEventHandler(object sender, ExternalTeacherEventArgs e);
    public delegate void ExternalTeacherDeletedventHandler(object sender, ExternalTeacherEventArgs e);
}
