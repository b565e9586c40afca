using System.Windows;
using System.Windows.Media;

namespace LORVOTIA.WPF.Helpers
{
    public static class TreeHelper
    {
        /// <summary>
        /// Finds the first descendant of the given type in the visual tree, depth first; null when
        /// there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Finds the nearest ancestor of the given type in the visual tree; null when there is none.
        /// </summary>
        public static T GetParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}
