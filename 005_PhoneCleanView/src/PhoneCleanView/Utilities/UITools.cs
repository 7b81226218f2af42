/*
 * Walks WPF element trees to find the nearest element of a requested type. The ancestor searches
 * test the starting element itself before climbing through visual or logical parents, and return
 * null once past the root. FindVisualChild searches depth-first, checking each child and then its
 * whole subtree before the next sibling, so the first match in that order wins.
 */
using System.Windows;
using System.Windows.Media;

namespace PhoneCleanView.Utilities
{
    public static class UITools
    {
        public static T FindAncestor<T>(DependencyObject obj) where T : DependencyObject
        {
            while (obj != null)
            {
                var o = obj as T;
                if (o != null)
                {
                    return o;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        public static T FindLogicalAncestor<T>(DependencyObject obj) where T : DependencyObject
        {
            while (obj != null)
            {
                var o = obj as T;
                if (o != null)
                {
                    return o;
                }
                obj = LogicalTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// Extension form for UIElement; the cast selects the DependencyObject overload instead of
        /// calling itself.
        /// </summary>
        public static T FindAncestor<T>(this UIElement obj) where T : UIElement
        {
            return FindAncestor<T>((DependencyObject)obj);
        }

        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is T)
                {
                    return (T)child;
                }
                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }
            return null;
        }
    }
}
