/*
 * Walks up from a WPF element through logical and templated parents to the nearest ancestor of an
 * exact type. SelectListViewItem uses that walk to select the ListViewItem that contains an
 * element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing
{
    public class UiFunctions
    {
        public static FrameworkElement FindParent(FrameworkElement child, System.Type findType)
        {
            // The match is on the exact runtime type, so subclasses of findType are not found.
            if (child.Parent != null && child.Parent.GetType() == findType)
            {
                return child.Parent as FrameworkElement;
            }

            if (child.TemplatedParent != null && child.TemplatedParent.GetType() == findType)
            {
                return child.TemplatedParent as FrameworkElement;
            }

            // The logical parent is followed before the templated parent; the walk ends with null
            // when neither exists.
            if (child.Parent != null)
            {
                return FindParent(child.Parent as FrameworkElement, findType);
            }

            if (child.TemplatedParent != null)
            {
                return FindParent(child.TemplatedParent as FrameworkElement, findType);
            }

            return null;
        }

        public static void SelectListViewItem(FrameworkElement child)
        {
            // Nothing happens when the element is not inside a ListViewItem.
            if(FindParent(child, typeof(ListViewItem)) is ListViewItem item)
            {
                item.IsSelected = true;
            }
        }
    }
}
