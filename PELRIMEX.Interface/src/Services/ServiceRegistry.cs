/*
 * Saves and restores user interface preferences through the GetRegProperty, GetRegPropertyInt and
 * SetRegProperty helpers inherited from ServiceRegistryCommon, each under a fixed key string. Each
 * setting has a static setter that writes a value and a getter that reads it back. Flags and enums
 * are stored as text from ToString, while the two save-proxy settings are stored as integers.
 * Getters never throw on bad stored text: a missing or empty flag reads as true, an unparsable
 * flag reads as false, and an unknown enum name falls back to a fixed default.
 */
using System;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Interface.Services
{
    public class ServiceRegistry : ServiceRegistryCommon
    {
        /// <summary>
        /// These strings are the storage keys, so renaming one makes values saved under the old key
        /// unreachable and the getter returns its default.
        /// </summary>
        private const String CONST_S_INSERT_PRODUCT_ONLINE_MODE = "InsertProductOnlineMode";
        private const String CONST_S_INSERT_PRODUCT_DISPLAY_GRAPHIC_TYPE = "InsertProductDisplayGraphicType";
        private const String CONST_S_INSERT_PRODUCT_DISPLAY_ONLINE_CONTENT_TYPE = "InsertProductDisplayOnlineContentType";
        private const String CONST_S_INSERT_PRODUCT_CONTENT_PANEL_WIDTH = "InsertProductPanelWidth";
        private const String CONST_S_INSERT_PRODUCT_SHOW_ITEMS_AS_CARDS = "InsertProductShowItemsAsCards";
        private const String CONST_S_OPTIONS_SHOW_ITEMS_AS_CARDS = "OptionsShowItemsAsCards";

        private const String CONST_S_SAVE_PROXY = "SaveProxy";
        private const String CONST_S_SHOW_SAVE_PROXY_DIALOG = "ShowSaveProxyDialog";
     
        public static void SetLastProductOnlineMode(Boolean bShow)
        {
            // Boolean.ToString writes "True" or "False", which Boolean.TryParse in the getter
            // accepts regardless of case.
            SetRegProperty(CONST_S_INSERT_PRODUCT_ONLINE_MODE, bShow.ToString());
        }

        public static Boolean GetLastProductOnlineMode()
        {
            String sBoo = GetRegProperty(CONST_S_INSERT_PRODUCT_ONLINE_MODE);
            // A missing or empty value means nothing was saved yet, so online mode defaults to on.
            if (String.IsNullOrEmpty(sBoo))
            {
                return true;
            }

            Boolean bRet = false;
            // TryParse leaves bRet false on text it cannot read, so a stored "yes" or "1" reads as
            // false, unlike the missing case above.
            Boolean.TryParse(sBoo, out bRet);
            return bRet;
        }

        public static void SetLastDisplayGraphicType(DisplayGraphicType enumDisplayType)
        {
            SetRegProperty(CONST_S_INSERT_PRODUCT_DISPLAY_GRAPHIC_TYPE, enumDisplayType.ToString());
        }

        public static DisplayGraphicType GetLastDisplayGraphicType()
        {
            String sValue = GetRegProperty(CONST_S_INSERT_PRODUCT_DISPLAY_GRAPHIC_TYPE);
            try
            {
                // Enum.IsDefined with a string matches member names exactly and case-sensitively,
                // so "image" or a numeric string like "1" fails here and yields the default, even
                // though Enum.Parse below would ignore case.
                if (sValue != null && Enum.IsDefined(typeof(DisplayGraphicType), sValue))
                {
                    return (DisplayGraphicType)Enum.Parse(typeof(DisplayGraphicType), sValue, true);
                }
                else
                {
                    return DisplayGraphicType.Image;
                }
            }
            catch
            {
                // Any exception while reading or parsing falls back to the same default as an
                // unknown name.
                return DisplayGraphicType.Image;
            }
        }


        public static void SetLastDisplayOnlineContentType(LibraryStatus enumDisplayOnlineContentType)
        {
            SetRegProperty(CONST_S_INSERT_PRODUCT_DISPLAY_ONLINE_CONTENT_TYPE, enumDisplayOnlineContentType.ToString());
        }

        public static LibraryStatus GetLastDisplayOnlineContentType()
        {
            String sValue = GetRegProperty(CONST_S_INSERT_PRODUCT_DISPLAY_ONLINE_CONTENT_TYPE);
            try
            {
                if (sValue != null && Enum.IsDefined(typeof(LibraryStatus), sValue))
                {
                    return (LibraryStatus)Enum.Parse(typeof(LibraryStatus), sValue, true);
                }
                else
                {
                    // Unknown, missing or null names fall back to All.
                    return LibraryStatus.All;
                }
            }
            catch
            {
                return LibraryStatus.All;
            }
        }

        /// <summary>
        /// Retorna se deve ser exibido itens como cards na janela Categoria/Produto.
        /// </summary>
        /// <returns></returns>
        public static Boolean GetInsertProductsShowAsCards()
        {
            String sValue = ServiceRegistryCommon.GetRegProperty(CONST_S_INSERT_PRODUCT_SHOW_ITEMS_AS_CARDS);
            // As with online mode, an empty value defaults to true and unparsable text to false.
            if (String.IsNullOrEmpty(sValue))
            {
                return true;
            }

            Boolean bRet = false;
            Boolean.TryParse(sValue, out bRet);
            return bRet;
        }

        /// <summary>
        /// Salva se deve ser exibido itens como cards na janela Categoria/Produto.
        /// </summary>
        /// <param name="bValue"></param>
        public static void SetInsertProductsShowAsCards(Boolean bValue)
        {
            ServiceRegistryCommon.SetRegProperty(CONST_S_INSERT_PRODUCT_SHOW_ITEMS_AS_CARDS, bValue.ToString());
        }

        /// <summary>
        /// Retorna se deve ser exibido itens como cards nas opções.
        /// </summary>
        /// <returns></returns>
        public static Boolean GetOptionsShowAsCards()
        {
            String sValue = ServiceRegistryCommon.GetRegProperty(CONST_S_OPTIONS_SHOW_ITEMS_AS_CARDS);
            if (String.IsNullOrEmpty(sValue))
            {
                return true;
            }

            Boolean bRet = false;
            Boolean.TryParse(sValue, out bRet);
            return bRet;
        }

        /// <summary>
        /// Salva se deve ser exibido itens como cards nas opções.
        /// </summary>
        /// <param name="bValue"></param>
        public static void SetOptionsShowAsCards(Boolean bValue)
        {
            ServiceRegistryCommon.SetRegProperty(CONST_S_OPTIONS_SHOW_ITEMS_AS_CARDS, bValue.ToString());
        }

        public static Boolean GetSaveProxy()
        {
            Int32 iReturn = ServiceRegistryCommon.GetRegPropertyInt(CONST_S_SAVE_PROXY);

            // Convert.ToBoolean on an Int32 is true for any nonzero value, so 0 gives false while
            // 1 or 2 give true.
            return Convert.ToBoolean(iReturn);
        }

        public static void SetSaveProxy(Int32 iValue)
        {
            // The integer is written as given; any nonzero value reads back as true in
            // GetSaveProxy.
            ServiceRegistryCommon.SetRegProperty(CONST_S_SAVE_PROXY, iValue);
        }

        public static Boolean GetShowSaveProxyDialog()
        {
            Int32 iReturn = ServiceRegistryCommon.GetRegPropertyInt(CONST_S_SHOW_SAVE_PROXY_DIALOG);

            return Convert.ToBoolean(iReturn);
        }

        public static void SetShowSaveProxyDialog(Int32 iValue)
        {
            // Stored the same way as the save-proxy flag, so any nonzero value reads back as true
            // in GetShowSaveProxyDialog.
            ServiceRegistryCommon.SetRegProperty(CONST_S_SHOW_SAVE_PROXY_DIALOG, iValue);
        }
    }


}
