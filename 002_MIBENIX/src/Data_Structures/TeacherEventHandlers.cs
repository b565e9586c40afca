/*
 * Handler signatures for teacher added, edited and deleted events, each carrying the affected
 * Teacher in TeacherEventArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIBENIX.Data_Structures
{
    public delegate void TeacherAddedEventHandler(object sender, TeacherEventArgs e);
    public delegate void TeacherEditedEventHandler(object sender, TeacherEventArgs e);
    public delegate void TeacherDeletedventHandler(object sender, TeacherEventArgs e);

}
