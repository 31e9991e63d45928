/*
 * Exercises the keyed item list: lookup by key, ID and property text, prefix search, sorting by a
 * named property, and conversion to a DataTable. Each test starts from the same three products,
 * added out of ID order so that positions and IDs differ.
 */
using System.ComponentModel;
using System.Data;
using PririNor.Collections;
using Xunit;

namespace PELRIMEX.Tests.Collections
{
    public class GSDataListTests
    {
        public enum Shade { Red, Blue }

        public class Product : GSAItem
        {
            public string Name { get; set; }
            public double Price { get; set; }
            public Shade Color { get; set; }
            public Product Parent { get; set; }
        }

        private static GSDataList MakeList()
        {
            GSDataList lst = new GSDataList();
            // Added as IDs 3, 1, 2, so Window sits at index 0, Door at 1 and Doorknob at 2; only
            // Window gets a non-default Color.
            lst.Add(new Product { ID = 3, Name = "Window", Price = 30, Color = Shade.Blue });
            lst.Add(new Product { ID = 1, Name = "Door", Price = 10 });
            lst.Add(new Product { ID = 2, Name = "Doorknob", Price = 20 });
            return lst;
        }

        [Fact]
        public void FindsByKeyIdAndProperty()
        {
            GSDataList lst = MakeList();
            Assert.Same(lst[1], lst[lst[1].Key]);
            Assert.Same(lst[1], lst[new GSKey(1)]);
            Assert.Equal(2, lst.IndexOf(new GSKey(2)));
            Assert.True(lst.Contains(2));
            Assert.False(lst.Contains(9));
            Assert.Equal(2, lst.IndexOf(2));
            // Property search matches the value's whole text and ignores case: "DOOR" finds Door
            // at 1, the number 20 matches "20", and "Doo" matches nothing.
            Assert.Equal(1, lst.Find("Name", "DOOR"));
            Assert.Equal(2, lst.Find("Price", "20"));
            Assert.Equal(-1, lst.Find("Name", "Doo"));
        }

        [Fact]
        public void FindsByPartialKeyFirstPrefixMatch()
        {
            GSDataList lst = MakeList();
            // Door and Doorknob both start with "doo", and the first in list order, index 1, wins;
            // a text longer than every value finds nothing.
            Assert.Equal(1, lst.FindByPartialKey("Name", "doo"));
            Assert.Equal(0, lst.FindByPartialKey("Name", "w"));
            Assert.Equal(-1, lst.FindByPartialKey("Name", "Doorknobs"));
        }

        [Fact]
        public void SortsAscendingAndDescending()
        {
            GSDataList lst = MakeList();
            lst.Sort("Name", ListSortDirection.Ascending);
            // By Name the order is Door, Doorknob, Window (IDs 1, 2, 3); by Price descending it is
            // 30, 20, 10 (IDs 3, 2, 1).
            Assert.Equal(new[] { 1, 2, 3 }, new[] { lst[0].ID, lst[1].ID, lst[2].ID });
            lst.Sort("Price", ListSortDirection.Descending);
            Assert.Equal(new[] { 3, 2, 1 }, new[] { lst[0].ID, lst[1].ID, lst[2].ID });
        }

        [Fact]
        public void ConvertsToDataTable()
        {
            GSDataList lst = MakeList();
            ((Product)lst[0]).Parent = (Product)lst[1];
            DataTable dt = GSCollectionConverter.ConvertToDataTable(lst);
            Assert.Equal("Product", dt.TableName);
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal("Window", dt.Rows[0]["Name"]);
            Assert.Equal(30.0, dt.Rows[0]["Price"]);
            Assert.Equal("Blue", dt.Rows[0]["Color"]);
            // A reference to another item is stored as that item's ID (Door is 1) and a null
            // reference as DBNull; the enum is stored as its name.
            Assert.Equal(1, dt.Rows[0]["Parent"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["Parent"]);
            Assert.Equal(typeof(int), dt.Columns["Key"].DataType);
            Assert.Empty(GSCollectionConverter.ConvertToDataTable(new GSDataList()).Columns);
        }
    }
}
