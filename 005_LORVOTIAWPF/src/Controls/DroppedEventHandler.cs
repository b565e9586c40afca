/*
 * Handler signature for events that carry DroppedEventArgs.
 */
namespace LORVOTIA.WPF.Controls
{
    public delegate void DroppedEventHandler( object sender, DroppedEventArgs e );
}
