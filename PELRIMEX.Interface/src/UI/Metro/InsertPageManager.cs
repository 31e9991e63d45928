using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.UserControls;
using PELRIMEX.Common.Interface.UserControls.Metro;
using PELRIMEX.Interface.UserControls.Metro;

namespace PELRIMEX.Interface.UI.Metro
{
    /// <summary>
    /// Insert Page Manager helper class to insert special pages.
    /// </summary>
    public class InsertPageManager
    {
        #region Item Details

        /// <summary>
        /// Opens the details page for an item, reusing the history entry when the same item was
        /// opened before. The key depends only on the item's numbers, so reopening an item reuses
        /// its page instead of building a second one.
        /// </summary>
        public static void AddItemDetailsElement(IMetroItem objItem, PageManagerControl pnlPageManager, DoubleSource objOwnerSource, Action<IMetroItem, DoubleSource> evItemClicked)
        {
            String sPageKey = GetItemDetailsKey(objItem); // Get the key page of an item

            // A hit here is assumed to be a PageItemDetails; any other page type under a "DET" key
            // would fail on the cast below.
            var objElement = pnlPageManager.GetFromHistory( sPageKey ); // Get it from History

            if (objElement == null)
            {
                // Create the new PageItemDetails

                var objPageItemDetails = new PageItemDetails(objItem, pnlPageManager, objOwnerSource);

                // Link it to results
                objElement = objPageItemDetails;

                // The listener is attached only on creation, so a reused page keeps its first
                // subscription and clicks are never forwarded twice.
                AddPageListener(objPageItemDetails, evItemClicked);
            }
            else
            {
                // Restart it
                (objElement as PageItemDetails).ReStart(objOwnerSource);
            }

            // Navigate to it, we have a brand new key.
            pnlPageManager.AddPageAndNavigate(sPageKey, objElement);
        }

        #endregion

        #region Item List

        /// <summary>
        /// Pages are keyed by title alone, so two lists with the same title share one page and the
        /// second DoubleSource is ignored when the page is found in history.
        /// </summary>
        public static void AddItemListElement(DoubleSource objDoubleSource, PageManagerControl pnlPageManager, String sTitle, Action<IMetroItem, DoubleSource > evItemClicked)
        {
            String sPageKey = GetItemListKey(sTitle); // Get the key page of an item

            var objElement = pnlPageManager.GetFromHistory(sPageKey); // Get it from History

            if (objElement == null)
            {
                var objPageItemList = new PageItemList(objDoubleSource, pnlPageManager, sTitle);

                // Link it to results
                objElement = objPageItemList;

                AddPageListener(objPageItemList, evItemClicked);
            }

            // Navigate to it, we have a brand new key.
            pnlPageManager.AddPageAndNavigate(sPageKey, objElement);
        }

        /// <summary>
        /// Same as the overload above, but the title style is applied only when the page is
        /// created; a page reused from history keeps its earlier style.
        /// </summary>
        public static void AddItemListElement(DoubleSource objDoubleSource, PageManagerControl pnlPageManager, String sTitle, Style styTitle, Action<IMetroItem, DoubleSource> evItemClicked)
        {
            String sPageKey = GetItemListKey(sTitle); // Get the key page of an item

            var objElement = pnlPageManager.GetFromHistory(sPageKey); // Get it from History

            if (objElement == null)
            {
                var objPageItemList = new PageItemList(objDoubleSource, pnlPageManager, sTitle);
                objPageItemList.TitleStyle = styTitle;

                // Link it to results
                objElement = objPageItemList;

                AddPageListener(objPageItemList, evItemClicked);
            }

            // Navigate to it, we have a brand new key.
            pnlPageManager.AddPageAndNavigate(sPageKey, objElement);
        }

        #endregion

        #region Home Page

        /// <summary>
        /// The home page is always created new and added to history without navigating, under the
        /// fixed key "HOME".
        /// </summary>
        public static PageHome AddInitialHome(PageManagerControl pnlPageManager,Action<IMetroItem, DoubleSource > evItemClicked)
        {
            String sPageKey = GetHomeKey(); // Get the key page of an item

            var pageHome = new PageHome(pnlPageManager);

            AddPageListener(pageHome, evItemClicked);

            // Add it to the history
            pnlPageManager.AddPage(sPageKey, pageHome);

            return pageHome;
        }
        #endregion

        #region Listeners

        private static void AddPageListener(IInsertPage objPage, Action<IMetroItem, DoubleSource> evItemClicked)
        {
            // Unwraps the routed event arguments into the plain callback so callers need not know
            // about ItemClickedEventArgs.
            objPage.ItemClicked += (sender, objArgs) =>
            {
                evItemClicked(objArgs.Item, objArgs.SourceList);
            };
        }

        #endregion

        #region Helper

        private static String GetItemDetailsKey(IMetroItem objItem)
        {
            // The three values are concatenated with no separator before hashing, so different
            // splits of the same digits (for example "1"+"23" and "12"+"3") yield the same key.
            return "DET" + GetHashString(objItem.AuthorNumber + objItem.LibraryNumber + objItem.Number); // Get the key page of an item
        }

        private static String GetItemListKey(String sTitle)
        {
            // Hashing turns any title, including spaces or symbols, into a fixed 32-character key;
            // an empty title still hashes to a valid key.
            return String.Format("LIST{0}", GetHashString(sTitle)); // Get the key page of an item
        }

        private static String GetHomeKey()
        {
            return "HOME";
        }

        private static byte[] GetHash(string inputString)
        {
            // MD5 is used only to derive page keys here, not for any security purpose.
            HashAlgorithm algorithm = MD5.Create();
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        private static string GetHashString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            // Each byte becomes two uppercase hex digits, so the 16-byte MD5 digest yields a
            // 32-character string.
            foreach (byte b in GetHash(inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }

        internal static bool IsCompleteSearchResults(FrameworkElement objPage)
        {
            // A page counts as search results only if it is an item list whose DoubleSource
            // identifier begins with the exact prefix "SEARCH: ", including the trailing space.
            return objPage is PageItemList && objPage.DataContext is DoubleSource && (objPage.DataContext as DoubleSource).Identifier.StartsWith("SEARCH: ");
        }

        #endregion
    }

    /// <summary>
    /// Carries the clicked item and the list it came from; both are set once at construction and
    /// are read-only afterwards.
    /// </summary>
    public class ItemClickedEventArgs : RoutedEventArgs
    {
        public IMetroItem Item { get; private set; }
        public DoubleSource SourceList { get; private set; }

        public ItemClickedEventArgs(IMetroItem objItem, DoubleSource lstSource)
        {
            Initalize(objItem, lstSource);
        }

        public ItemClickedEventArgs(IMetroItem objItem, DoubleSource lstSource, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            Initalize(objItem, lstSource);
        }

        public ItemClickedEventArgs(IMetroItem objItem, DoubleSource lstSource, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            Initalize(objItem, lstSource);
        }

        private void Initalize(IMetroItem objItem, DoubleSource lstSource)
        {
            Item = objItem;
            SourceList = lstSource;
        }
    }
}
