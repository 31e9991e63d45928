using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Core.Entities.Search;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    public class DoubleSourceTests
    {
        /// <summary>
        /// Only Number varies; Description repeats it, so results can be checked by number alone.
        /// </summary>
        private class Item : IMetroItem
        {
            public string AuthorNumber { get { return "A1"; } }
            public string LibraryNumber { get { return "L1"; } }
            public string Number { get; set; }
            public string Description { get { return Number; } }
            public string Author { get { return "A"; } }
            public string Library { get { return "L"; } }
            public string Tags { get { return ""; } }
            public ModelThumbnail Thumbnail { get; set; }
            public bool IsThumbnailFilled() { return Thumbnail != null; }
        }

        /// <summary>Pages (from 1) over a fixed list, answering at once.</summary>
        private class ListLoader : IListDataLoader
        {
            private readonly List<IMetroItem> _lstAll;
            /// <summary>
            /// Each request is recorded as "offset+size", so the tests can check the paging order.
            /// </summary>
            public List<string> Calls = new List<string>();
            public ListLoader(int iCount) { _lstAll = Enumerable.Range(1, iCount).Select(i => (IMetroItem)new Item { Number = "P" + i }).ToList(); }
            public void LoadItemsAsync(ICollection<IMetroItem> lstItems, int iPageSize, Action evSuccess, Action<Exception> evCancel) { LoadNextItemsAsync(lstItems, 1, iPageSize, evSuccess, evCancel); }
            /// <summary>
            /// Pages count from 1: page 2 of size 10 starts at offset 10.
            /// </summary>
            public void LoadNextItemsAsync(ICollection<IMetroItem> lstItems, int iPage, int iPageSize, Action evSuccess, Action<Exception> evCancel) { LoadNextItemsAsyncWithOffset(lstItems, (iPage - 1) * iPageSize, iPageSize, evSuccess, evCancel); }
            public void LoadNextItemsAsyncWithOffset(ICollection<IMetroItem> lstItems, int iOffset, int iPageSize, Action evSuccess, Action<Exception> evCancel)
            {
                Calls.Add(iOffset + "+" + iPageSize);
                foreach (IMetroItem objItem in _lstAll.Skip(iOffset).Take(iPageSize)) lstItems.Add(objItem);
                // The callback runs before the method returns, so each LoadNextAsync has finished
                // by the next line.
                evSuccess();
            }
            public void Dispose() { }
        }

        [Fact]
        public void FirstPageShortListAndFullListGrowsPageByPage()
        {
            var objLoader = new ListLoader(25);
            // The assertions show Items keeping the first 5 and FullItems growing by pages of 10.
            var objSource = new DoubleSource("recent", 5, 10, objLoader);

            objSource.LoadNextAsync();
            Assert.Equal(10, objSource.FullItems.Count);
            Assert.Equal(new[] { "P1", "P2", "P3", "P4", "P5" }, objSource.Items.Select(i => i.Number));
            Assert.True(objSource.FirstItemsFullyLoaded);

            objSource.LoadNextAsync();
            objSource.LoadNextAsync();
            // 10 + 10 + 5: the third page is short and ends the list.
            Assert.Equal(25, objSource.FullItems.Count);
            Assert.Equal(5, objSource.Items.Count);
            Assert.False(objSource.FullItems.IsLoading);
            Assert.Equal(new[] { "0+10", "10+10", "20+10" }, objLoader.Calls);
        }

        [Fact]
        public void ShortPageIsToppedUpBeforeTheNextPage()
        {
            var objLoader = new ListLoader(40);
            var objSource = new DoubleSource("search", 4, 10, objLoader);
            objSource.LoadNextAsync();
            // FullItems drops to 9, one short of a page.
            objSource.FullItems.RemoveAt(9);

            objSource.LoadNextAsync();

            // The gap is fetched first: offset 9, one item.
            Assert.Equal("9+1", objLoader.Calls.Last());
            // Back to 10, not 20: this call only fills the gap.
            Assert.Equal(10, objSource.FullItems.Count);
        }

        private class PageLoader : AListDataLoader
        {
            /// <summary>
            /// The loads run synchronously here and the base class runs them off the caller's
            /// thread; a page above 100 throws so the failure path can be checked.
            /// </summary>
            public PageLoader() : base(SearchGraphicFilter.ALL) { }
            protected override void LoadItems(ICollection<IMetroItem> lstItems, int iPageSize) { LoadNextItems(lstItems, 1, iPageSize); }
            protected override void LoadNextItems(ICollection<IMetroItem> lstItems, int iPage, int iPageSize)
            {
                if (iPageSize > 100) throw new InvalidOperationException("page too big");
                // Page 2 of size 3 gives P4, P5 and P6.
                for (int i = (iPage - 1) * iPageSize + 1; i <= iPage * iPageSize; i++) lstItems.Add(new Item { Number = "P" + i });
            }
        }

        [Fact]
        public void LoaderReadsOnAWorkerAndHandsOnTheItemsAfterTheOffset()
        {
            var lstItems = new List<IMetroItem>();
            Exception excCancel = null;
            var objDone = new System.Threading.ManualResetEventSlim();
            var objLoader = new PageLoader();

            // Started off xunit's synchronization context, which the worker would post its end to.
            System.Threading.Tasks.Task.Run(() => objLoader.LoadNextItemsAsyncWithOffset(lstItems, 7, 3, objDone.Set, e => { excCancel = e; objDone.Set(); }));
            Assert.True(objDone.Wait(10000));
            // Offset 7 with three items gives P8 to P10.
            Assert.Equal(new[] { "P8", "P9", "P10" }, lstItems.Select(i => i.Number));

            objDone.Reset();
            System.Threading.Tasks.Task.Run(() => objLoader.LoadItemsAsync(lstItems, 500, objDone.Set, e => { excCancel = e; objDone.Set(); }));
            Assert.True(objDone.Wait(10000));
            // The exception thrown on the worker reaches the cancel callback with its message
            // intact.
            Assert.Equal("page too big", excCancel.Message);
            // Nothing is added when the load fails: still the three items from before.
            Assert.Equal(3, lstItems.Count);
        }

        [Fact]
        public void ThumbnailKeysIgnoreLetterCase()
        {
            var mapThumbs = new Dictionary<ItemNumber, string> { { new ItemNumber("Auth", "Lib", "pn-1"), "thumb" } };
            // Equality and hashing ignore letter case in all three parts.
            Assert.True(mapThumbs.ContainsKey(new ItemNumber("AUTH", "lib", "PN-1")));
        }
    
        [Fact]
        public void FavoritesListenerRemembersMarkedItems()
        {
            var objChair = new Item { Number = "CHAIR" };
            var objDesk = new Item { Number = "DESK" };
            ICollection<IMetroItem> lstRemoved = null;
            Action<ICollection<IMetroItem>> evRemoved = l => lstRemoved = l;
            // The event is static, so the handler is removed again before the asserts.
            FavoritesListener.FavoritesRemoved += evRemoved;

            // CHAIR is passed twice but is kept once.
            FavoritesListener.RaiseFavoritesAdded(new IMetroItem[] { objChair, objDesk, objChair });
            FavoritesListener.RaiseFavoritesRemoved(new IMetroItem[] { objDesk });
            FavoritesListener.FavoritesRemoved -= evRemoved;

            Assert.Equal(new IMetroItem[] { objChair }, FavoritesListener.GetAllFavorites());
            Assert.Same(objDesk, lstRemoved.Single());
            // Clears the static favourites so no other test sees CHAIR.
            FavoritesListener.RaiseFavoritesRemoved(new IMetroItem[] { objChair });
        }
    }
}
