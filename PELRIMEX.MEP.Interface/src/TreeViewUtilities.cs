/*
 * Adds a TreeView extension that selects the node for a given data item. It searches the generated
 * containers level by level, recursing into child containers. It then focuses and selects the
 * matching TreeViewItem and returns true, or returns false if no generated container holds the
 * item.
 */
using System.Windows.Controls;

namespace PELRIMEX.MEP.Interface
{
    public static class TreeViewUtilities
    {
        public static bool SetSelectedItem(this TreeView treeView, object item)
        {
            return SetSelected(treeView, item);
        }

        private static bool SetSelected(ItemsControl parent, object child)
        {
            if (parent == null || child == null) return false;

            // The direct items at this level are checked first.
            var tvItem = parent.Items.Count > 0 ?
                parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem : null;

            if (tvItem != null)
            {
                tvItem.Focus();
                return tvItem.IsSelected = true;
            }
            else
            {
                // Recurses into each item's container; an item with no generated container gives
                // null, and the null check returns false for it.
                foreach (var item in parent.Items)
                {
                    var subControl = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;                    
                    if (SetSelected(subControl, child)) return true;
                }
                return false;
            }
        }
    }
}
