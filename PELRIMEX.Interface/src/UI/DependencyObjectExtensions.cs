using System.Windows;
using System.Windows.Media;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Add extension methods to the DependencyObject class.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Finds the parent of a control of the type <typeparamref name="TItem" />.
        /// </summary>
        /// <typeparam name="TItem">The type of the item on which to find the parent.</typeparam>
        /// <param name="dependencyObject">The dependency object from which to find the object's parent.</param>
        /// <returns>The parent if it is found, otherwise null.</returns>
        public static TItem FindParent<TItem>(this DependencyObject dependencyObject) where TItem : class
        {
            // The walk starts at the object itself, so if it is already a TItem it is returned
            // instead of an ancestor.
            TItem result = null;

            var parent = dependencyObject;
            while (result == null && parent != null)
            {
                result = parent as TItem;
                // Only the visual tree is followed, so elements reachable solely through logical
                // parents are not found; a null start returns null.
                parent = VisualTreeHelper.GetParent(parent);
            }

            return result;
        }
    }
}
