/*
 * Handler signatures for student added, edited and deleted events using StudentEventArgs, plus
 * enums for religion, sex and student type. Their first members, None, Male and Fulltime, are the
 * defaults for unset values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;

namespace MIBENIX.Data_Structures
{
    public delegate void StudentAddedEventHandler(object sender, StudentEventArgs e);
    public delegate void StudentEditedEventHandler(object sender, StudentEventArgs e);
    public delegate void StudentDeletedventHandler(object sender, StudentEventArgs e);

    public enum Religions
    {
        None,
        Islam,
        Hinduism,
        Christianity,
        Buddhism,
        Other
    }
    
    public enum Sex
    {
        Male,
        Female,
        Other
    }

    public enum StudentType
    {
        Fulltime,
        Parttime
    }
}
