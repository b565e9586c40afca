/*
 * Handler signatures for hall added, edited and deleted events, each receiving HallEventArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIBENIX.Data_Structures
{
    public delegate void HallAddedEventHandler(object sender, HallEventArgs e);
    public delegate void HallEditedEventHandler(object sender, HallEventArgs e);
    public delegate void HallDeletedventHandler(object sender, HallEventArgs e);
}
