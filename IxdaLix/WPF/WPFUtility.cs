/*
 * Extension methods for WPF elements: finding a descendant in the visual tree, finding the data
 * context of a given type from an event sender upward, and handing a WPF window to Windows Forms
 * APIs as an owner.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace IxdaLix.WPF
{
    /// <summary>
    /// Provides helper methods for WPF.
    /// </summary>
    public static class WPFUtility
    {
        /// <summary>
        /// Returns the first visual descendant of type T, depth first, or null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Returns the DataContext of the nearest element, from the sender upward, whose
        /// DataContext is a T, or default(T) when there is none. Content elements such as a
        /// Hyperlink are followed up through their logical parent.
        /// </summary>
        public static T GetDataContext<T>(this object sender)
        {
            DependencyObject current = sender as DependencyObject;
            while (current != null)
            {
                object dataContext = null;
                if (current is FrameworkElement)
                    dataContext = ((FrameworkElement)current).DataContext;
                else if (current is FrameworkContentElement)
                    dataContext = ((FrameworkContentElement)current).DataContext;
                if (dataContext is T)
                    return (T)dataContext;
                DependencyObject parent = null;
                if (current is Visual || current is Visual3D)
                    parent = VisualTreeHelper.GetParent(current);
                current = parent ?? LogicalTreeHelper.GetParent(current);
            }
            return default(T);
        }

        /// <summary>
        /// Wraps the handle of a window for Windows Forms calls that take an owner.
        /// </summary>
        public static System.Windows.Forms.IWin32Window GetWin32Window(this Window window)
        {
            return new WindowWrapper(new WindowInteropHelper(window).Handle);
        }
    }
}
