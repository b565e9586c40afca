/*
 * Event data for a drop, pairing the raw WPF drag event with three element references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Media;
using System.Resources;

namespace LORVOTIA.WPF.Controls
{
    public class DroppedEventArgs : EventArgs
    {
        /// <summary>
        /// This is a public field, not a property like the others.
        /// </summary>
        public System.Windows.DragEventArgs OriginalEvent;
        public UIElement DroppedItem { get; set; }
        public UIElement DraggedFrom { get; set; }
        public UIElement DroppedTo { get; set; }
    }
}
