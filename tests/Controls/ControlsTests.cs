/*
 * Checks the data-bound combo box and grid: joined display members and text-sorted items in the
 * combo, and a grid filled from plain objects that sorts on header clicks and reports its sort
 * order. The WinForms collection keeps these tests from running in parallel with each other.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using JaldeFen.Windows.Controls;
using Xunit;

namespace PELRIMEX.Tests.Controls
{
    [Collection("WinForms")]
    public class ControlsTests
    {
        public class Item
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public override string ToString() { return "item " + Code; }
        }

        class Grid : BRAVAFENDataGridView
        {
            /// <summary>
            /// Row index -1 marks a header cell, so this raises the protected handler as a left
            /// click on the header of column i.
            /// </summary>
            public void ClickHeader(int i) { OnColumnHeaderMouseClick(new DataGridViewCellMouseEventArgs(i, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0))); }
        }

        static List<Item> Items()
        {
            return new List<Item> { new Item { Code = "2", Name = "beta" }, new Item { Code = "1", Name = "gamma" }, new Item { Code = "3", Name = "alpha" } };
        }

        [Fact]
        public void ComboJoinsDisplayMembersAndSortsByThatText()
        {
            var combo = new BRAVAFENComboBox();
            combo.DisplayMember = "Name|Code";
            combo.DataSource = Items();
            var list = (System.Collections.IList)combo.DataSource;
            // The members named in DisplayMember are joined by " - ", and the bound list itself is
            // reordered by that text, so list[0] is the alpha item.
            Assert.Equal(new[] { "alpha - 3", "beta - 2", "gamma - 1" }, new[] { combo.GetItemText(list[0]), combo.GetItemText(list[1]), combo.GetItemText(list[2]) });
        }

        [Fact]
        public void ComboWithoutDisplayMemberUsesToStringAndANullSourceClearsIt()
        {
            var combo = new BRAVAFENComboBox();
            combo.DataSource = Items();
            // With no DisplayMember the ToString text is used, and sorting on it puts the item
            // with Code "1" first.
            Assert.Equal("item 1", combo.GetItemText(((System.Collections.IList)combo.DataSource)[0]));
            combo.DataSource = null;
            Assert.Null(combo.DataSource);
        }

        [Fact]
        public void SortableGridIsFilledByReflectionAndSortedByHeaderClicks()
        {
            var grid = new Grid { Sortable = true };
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Code", HeaderText = "Code" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name", HeaderText = "Name" });
            // Before any sort the description holds only its prefix.
            Assert.Equal("Sorted by", grid.SortOrderDescription);
            grid.DataSource = Items();
            // Rows are filled without the grid being shown and keep the source order, so beta
            // comes first.
            Assert.Equal("beta", grid.Rows[0].Cells[1].Value);
            grid.ClickHeader(1);
            // The first click on a column sorts ascending, and each row's Tag keeps its source
            // item.
            Assert.Equal(new[] { "alpha", "beta", "gamma" }, new[] { grid.Rows[0].Cells[1].Value, grid.Rows[1].Cells[1].Value, grid.Rows[2].Cells[1].Value });
            Assert.Equal("3", ((Item)grid.Rows[0].Tag).Code);
            // A second click on the same column reverses the order to descending.
            grid.ClickHeader(1);
            Assert.Equal("gamma", grid.Rows[0].Cells[1].Value);
            Assert.Equal("Sorted by Name DESC", grid.SortOrderDescription);
        }

        [Fact]
        public void BoundGridShowsMemberValues()
        {
            var grid = new BRAVAFENDataGridView();
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name" });
            using (var form = new Form())
            {
                form.Controls.Add(grid);
                grid.DataSource = Items();
                // This grid is not sortable, so row 1 stays gamma, as in the source order.
                form.Show();
                Assert.Equal("gamma", grid.Rows[1].Cells[0].FormattedValue);
            }
        }
    }
}
