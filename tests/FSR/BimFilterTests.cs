/*
 * Tests the filter columns. A column lists each distinct value once and lets a name through only
 * while its item is checked. Its select-all item is tied to the value items in both directions.
 */
using System.Linq;
using PELRIMEX.Interface.Model;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    // MainWinBimFilVM holds its WPF window in a field, which Mono cannot load: the column rules
    // it filters with are tested on the columns themselves.
    public class BimFilterTests
    {
        static BimFilColumn Column(params string[] arrValues)
        {
            BimFilColumn oColumn = new BimFilColumn(BimFilColumn_TYPE.Level, null);
            // The select-all item goes in first, which is why the second test can take it as
            // LstItem[0].
            oColumn.LstItem.Add(new BimFilColumnItem("(Select all)", false, oColumn) { IsSelectAll = true });
            foreach (string sValue in arrValues)
                oColumn.AddColumnItem(sValue, true);
            return oColumn;
        }

        static BimFilColumnItem Item(BimFilColumn oColumn, string sName)
        {
            return oColumn.LstItem.Single(i => !i.IsSelectAll && i.Name == sName);
        }

        [Fact]
        public void A_column_lists_each_value_once_and_lets_through_only_checked_values()
        {
            // Duplicates are dropped only on exact case: "L1" twice gives one item, while "l1"
            // gets its own.
            BimFilColumn oColumn = Column("L1", "L2", "L1", "l1");
            Assert.Equal(new[] { "L1", "L2", "l1" }, oColumn.LstItem.Where(i => !i.IsSelectAll).Select(i => i.Name));
            Assert.True(oColumn.FilterByName("L1"));
            Item(oColumn, "L1").Value = false;
            Assert.False(oColumn.FilterByName("L1"));
            // With "L1" unchecked, "l1" still passes, so FilterByName compares case exactly too.
            Assert.True(oColumn.FilterByName("l1"));
            // A name the column never listed does not pass.
            Assert.False(oColumn.FilterByName("L3"));
            // The select-all item's own name never passes as a value.
            Assert.False(oColumn.FilterByName("(Select all)"));
        }

        [Fact]
        public void Select_all_sets_every_value_and_clearing_one_value_clears_only_select_all()
        {
            BimFilColumn oColumn = Column("L1", "L2");
            BimFilColumnItem oAll = oColumn.LstItem[0];
            oAll.Value = true;
            Item(oColumn, "L1").Value = false;
            Assert.False(oAll.Value);
            Assert.True(Item(oColumn, "L2").Value);

            oAll.Value = true;
            Assert.True(oColumn.FilterByName("L1"));
            // Unchecking select-all clears every value, so neither name passes.
            oAll.Value = false;
            Assert.False(oColumn.FilterByName("L1") || oColumn.FilterByName("L2"));
        }
    }
}
