/*
 * Turns a ListBox into a drag source. Each call keeps its own start point in a closure shared by
 * three mouse handlers: pressing the left button records the point, releasing clears it, and
 * moving far enough with the button held drags the item under the pointer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PELRIMEX.Common.Interface.Classes.UIHelpers
{
    /// <summary>
    /// Makes a list a drag source: pressing on an item and moving past the system's drag distance
    /// drags the item (or what the selection callback gives for it) under the given data format.
    /// </summary>
    public static class DragDropHandler
    {
        public static void AddDragDrop(ListBox lstItems, string sFormat)
        {
            // By default the dragged data is the bound item behind the pressed container.
            AddDragDrop(lstItems, sFormat, (lst, objItem) => lst.ItemContainerGenerator.ItemFromContainer(objItem));
        }

        public static void AddDragDrop(ListBox lstItems, Type objFormat, Func<ListBox, ListBoxItem, object> funGetSelection)
        {
            // The type's full name serves as the data format, so the drop side can ask for that
            // name.
            AddDragDrop(lstItems, objFormat.FullName, funGetSelection);
        }

        private static void AddDragDrop(ListBox lstItems, string sFormat, Func<ListBox, ListBoxItem, object> funGetSelection)
        {
            Point? ptStart = null;
            lstItems.PreviewMouseLeftButtonDown += (sender, e) => ptStart = e.GetPosition(lstItems);
            lstItems.PreviewMouseLeftButtonUp += (sender, e) => ptStart = null;
            lstItems.PreviewMouseMove += (sender, e) =>
            {
                if (ptStart == null || e.LeftButton != MouseButtonState.Pressed)
                    return;
                Vector vecMoved = e.GetPosition(lstItems) - ptStart.Value;
                // The drag waits until the pointer leaves the system's small box around the start
                // point, so ordinary clicks still select.
                if (Math.Abs(vecMoved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(vecMoved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                // Cleared before the drag starts, so later moves start no new drag until the next
                // press.
                ptStart = null;
                ListBoxItem objItem = ControlHelper.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                object objData = objItem == null ? null : funGetSelection(lstItems, objItem);
                if (objData != null)
                    DragDrop.DoDragDrop(lstItems, new DataObject(sFormat, objData), DragDropEffects.Copy | DragDropEffects.Move);
            };
        }
    }
}
