/*
 * Declares handler signatures for batch added, edited and deleted events, each passing a
 * BatchEventArgs, plus the blood group enum, whose first member Unknown is its default value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;

namespace MIBENIX.Data_Structures
{
    public delegate void BatchAddedEventHandler(object sender, BatchEventArgs e);
    public delegate void BatchEditedEventHandler(object sender, BatchEventArgs e);
    public delegate void BatchDeletedventHandler(object sender, BatchEventArgs e);

    public enum BloodGroups
    {
        Unknown,
        A_Positive,
        A_Negative,
        B_Positive,
        B_Negative,
        O_Positive,
        O_Negative,
        AB_Positive,
        AB_Negative
    }
}
