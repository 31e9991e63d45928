/*
 * Reads and writes named string, integer and boolean preferences in the current user's registry
 * hive. Every read goes through GetRegProperty, which yields null when the key or the value is
 * absent. The typed getters parse that string and fall back to a default. The setters write under
 * the shared root and create it on first use. Booleans are stored as their ToString text and lists
 * as one semicolon-joined string.
 */
using System;
using Microsoft.Win32;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// User preferences shared by the products, kept under HKEY_CURRENT_USER; the products'
    /// own registry services derive from it.
    /// </summary>
    public class ServiceRegistryCommon
    {
        public const string CONST_S_REGISTRY_ROOT = "SOFTWARE\\JaldeFen\\Shared";
        /// <summary>
        /// Joins and splits the ProductGroupsSource list.
        /// </summary>
        private const char CONST_C_LIST_SEPARATOR = ';';

        /// <summary>
        /// Protected, so only derived registry services construct it; the static members need no
        /// instance.
        /// </summary>
        protected ServiceRegistryCommon()
        {
        }

        #region Raw values
        public static string GetRegProperty(string sKey)
        {
            return GetRegProperty(CONST_S_REGISTRY_ROOT, sKey);
        }

        /// <summary>
        /// Lets derived classes read under their own root. OpenSubKey opens the key read-only, and
        /// a missing key or value gives null rather than an exception.
        /// </summary>
        protected static string GetRegProperty(string sRegistryRoot, string sKey)
        {
            using (RegistryKey objKey = Registry.CurrentUser.OpenSubKey(sRegistryRoot))
            {
                object objValue = objKey == null ? null : objKey.GetValue(sKey);
                return objValue == null ? null : objValue.ToString();
            }
        }

        public static int GetRegPropertyInt(string sKey)
        {
            int iValue;
            // A missing or non-numeric value leaves iValue at 0, because TryParse sets its out
            // value to 0 on failure.
            int.TryParse(GetRegProperty(sKey), out iValue);
            return iValue;
        }

        public static void SetRegProperty(string sKey, object objValue)
        {
            // CreateSubKey opens the key for writing, creating it if it does not exist yet. Values
            // are always written under the shared root, whatever root a derived class reads.
            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_ROOT))
            {
                objKey.SetValue(sKey, objValue);
            }
        }

        private static bool GetRegPropertyBool(string sKey, bool bDefault)
        {
            bool bValue;
            // bool.TryParse ignores case, so "True" and "False" written by the setters read back.
            // Anything else, or a missing value, yields bDefault.
            return bool.TryParse(GetRegProperty(sKey), out bValue) ? bValue : bDefault;
        }
        #endregion

        #region Last selection in the catalogue tree
        public static string GetLastSelectedLocation() { return GetRegProperty("LastSelectedLocation"); }
        public static string GetLastSelectedSharedFolder() { return GetRegProperty("LastSelectedSharedFolder"); }
        public static string GetLastSelectedSharedSmartSearch() { return GetRegProperty("LastSelectedSharedSmartSearch"); }
        public static string GetLastSelectedAuthor() { return GetRegProperty("LastSelectedAuthor"); }
        public static string GetLastSelectedLibrary() { return GetRegProperty("LastSelectedLibrary"); }
        public static string GetLastSelectedProductClassification() { return GetRegProperty("LastSelectedProductClassification"); }
        public static string GetLastSelectedProductPartNumber() { return GetRegProperty("LastSelectedProductPartNumber"); }
        public static string GetLastSelectedProductGraphic() { return GetRegProperty("LastSelectedProductGraphic"); }
        #endregion

        #region Typicals
        public static string GetLastSelectedTypicalGroup() { return GetRegProperty("LastSelectedTypicalGroup"); }
        public static void SetLastSelectedTypicalGroup(string sNumber) { SetRegProperty("LastSelectedTypicalGroup", sNumber); }
        public static bool GetLastTypicalDisplayTiles() { return GetRegPropertyBool("LastTypicalDisplayTiles", true); }
        public static void SetLastTypicalDisplayTiles(bool bValue) { SetRegProperty("LastTypicalDisplayTiles", bValue.ToString()); }
        public static bool GetLastTypicalShowOnlyMainItems() { return GetRegPropertyBool("LastTypicalShowOnlyMainItems", false); }
        public static void SetLastTypicalShowOnlyMainItems(bool bValue) { SetRegProperty("LastTypicalShowOnlyMainItems", bValue.ToString()); }
        #endregion

        #region Render
        /// <summary>
        /// Milliseconds between automatic renders; 30 s when never set.
        /// </summary>
        public static int GetAutoRenderInterval()
        {
            int iValue = GetRegPropertyInt("AutoRenderInterval");
            // Zero, negative or unparsable values all give 30000 ms, so 0 cannot switch the
            // interval off.
            return iValue > 0 ? iValue : 30000;
        }

        /// <summary>
        /// The integer is stored as it is, and it reads back through ToString and int.TryParse.
        /// </summary>
        public static void SetAutoRenderInterval(int iMilliseconds) { SetRegProperty("AutoRenderInterval", iMilliseconds); }
        public static bool GetAutoStartRender() { return GetRegPropertyBool("AutoStartRender", false); }
        public static void SetAutoStartRender(bool bValue) { SetRegProperty("AutoStartRender", bValue.ToString()); }
        #endregion

        #region Preferences
        public static bool GetAutoStartInsertPalette() { return GetRegPropertyBool("AutoStartInsertPalette", false); }
        public static void SetAutoStartInsertPalette(bool bValue) { SetRegProperty("AutoStartInsertPalette", bValue.ToString()); }
        public static bool GetOnlineContentPalleteDataSource() { return GetRegPropertyBool("OnlineContentPalleteDataSource", false); }
        public static void SetOnlineContentPalleteDataSource(bool bValue) { SetRegProperty("OnlineContentPalleteDataSource", bValue.ToString()); }
        public static bool GetUse100Continue() { return GetRegPropertyBool("Use100Continue", false); }
        public static void SetUse100Continue(bool bValue) { SetRegProperty("Use100Continue", bValue.ToString()); }
        public static bool GetUseOldOptionsSystem() { return GetRegPropertyBool("UseOldOptionsSystem", false); }
        public static string GetIDQuoteExecutablePath() { return GetRegProperty("IDQuoteExecutablePath"); }

        public static string[] GetProductGroupsSource()
        {
            string sValue = GetRegProperty("ProductGroupsSource");
            // "A;B" gives { "A", "B" }. A missing or empty value gives an empty array rather than
            // one empty entry.
            return string.IsNullOrEmpty(sValue) ? new string[0] : sValue.Split(CONST_C_LIST_SEPARATOR);
        }

        /// <summary>
        /// Round-trips with GetProductGroupsSource, except that an array holding only an empty
        /// string is written as "" and reads back empty.
        /// </summary>
        public static void SetProductGroupsSource(string[] arrGroups) { SetRegProperty("ProductGroupsSource", string.Join(CONST_C_LIST_SEPARATOR.ToString(), arrGroups)); }
        #endregion
    }
}
