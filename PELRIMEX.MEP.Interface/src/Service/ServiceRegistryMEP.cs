/*
 * Saves and restores the user's last MEP style choices as string values under HKEY_CURRENT_USER.
 * Four getter/setter pairs share one key, the MEP subkey under the root path, and each pair owns
 * one value name. The getters report success through a bool and fill a ref argument, so a caller
 * can keep its own default when nothing is stored. Per-property style values live in a separate
 * tree under MEP\StyleDialog, nested by line GUID and then by nominal diameter.
 * setLastStylePropertyChanged writes that tree and getPropertyData reads it back with the same
 * three parts. Every method opens its keys with CreateSubKey, which asks for write access even
 * when it only reads.
 */
using Microsoft.Win32;

namespace PELRIMEX.MEP.Interface.Service
{
    /// <summary>
    /// Keeps the user's last MEP style choices under HKEY_CURRENT_USER.
    /// </summary>
    public class ServiceRegistryMEP
    {
        /// <summary>
        /// Root path under HKEY_CURRENT_USER. Both categories below are resolved beneath it, so
        /// changing it moves every stored value.
        /// </summary>
        public const string CONST_S_REGISTRY_ROOT_MEP = "SOFTWARE\\JaldeFen\\Shared";
        public const string CONST_S_REGISTRY_SHARED_MEP = "MEP";
        /// <summary>
        /// The setter opens this as a subkey of the root, while getPropertyData joins it to the
        /// root with a backslash. Both routes reach the same key because registry paths nest by
        /// backslash.
        /// </summary>
        public const string CONST_S_REGISTRY_SHARED_MEP_STYLE_DIALOG = "MEP\\StyleDialog";
        /// <summary>
        /// All four value names sit in the one MEP key, so they must stay distinct or two settings
        /// would overwrite each other.
        /// </summary>
        private const string CONST_S_LAST_AUTHOR_SELECTED_STYLE_MEP = "LAST_AUTHOR_SELECTED_STYLE_MEP";
        private const string CONST_S_LAST_LINE_SELECTED_STYLE_MEP = "LAST_LINE_SELECTED_STYLE_MEP";
        private const string CONST_S_LAST_DIAMETER_SELECTED_STYLE_MEP = "LAST_DIAMETER_SELECTED_STYLE_MEP";
        private const string CONST_S_LAST_VIEW_TYPE_SELECTED_PRODUCTS_MEP = "LAST_VIEW_TYPE_SELECTED_PRODUCTS_MEP";

        /// <summary>
        /// CreateSubKey opens the key or creates it, so every read also creates the key path.
        /// Returns false and leaves the ref argument unchanged when the value is missing.
        /// </summary>
        public static bool getLastAuthorNameSelectedStyle(ref string sAuthorName)
        {
            bool bSucessReadValue = false;
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            // The ValueCount check only skips the lookup on an empty key. GetValue alone decides
            // whether the value exists.
            if (regCategory.ValueCount > 0 && (regCategory.GetValue(CONST_S_LAST_AUTHOR_SELECTED_STYLE_MEP) != null))
            {
                // ToString turns a value of another registry type, such as a number, into text
                // instead of failing.
                sAuthorName = regCategory.GetValue(CONST_S_LAST_AUTHOR_SELECTED_STYLE_MEP).ToString();
                bSucessReadValue = true;
            }
            return bSucessReadValue;
        }

        public static void setLastAuthorNameSelectedStyle(string sAuthorName)
        {
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            // A string argument is stored as a string value that replaces any earlier value of the
            // same name. A null argument makes SetValue throw an ArgumentNullException.
            regCategory.SetValue(CONST_S_LAST_AUTHOR_SELECTED_STYLE_MEP, sAuthorName);
        }

        /// <summary>
        /// Follows the same pattern as the author getter, for the line value name.
        /// </summary>
        public static bool getLastLineNameSelectedStyle(ref string sLineName)
        {
            bool bSucessReadValue = false;
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            if (regCategory.ValueCount > 0 && (regCategory.GetValue(CONST_S_LAST_LINE_SELECTED_STYLE_MEP) != null))
            {
                sLineName = regCategory.GetValue(CONST_S_LAST_LINE_SELECTED_STYLE_MEP).ToString();
                bSucessReadValue = true;
            }
            return bSucessReadValue;
        }

        public static void setLastLineNameSelectedStyle(string sLineName)
        {
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            regCategory.SetValue(CONST_S_LAST_LINE_SELECTED_STYLE_MEP, sLineName);
        }

        public static bool getLastDiameterSelectedStyle(ref string sDiameter)
        {
            bool bSucessReadValue = false;
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            if (regCategory.ValueCount > 0 && (regCategory.GetValue(CONST_S_LAST_DIAMETER_SELECTED_STYLE_MEP) != null))
            {
                sDiameter = regCategory.GetValue(CONST_S_LAST_DIAMETER_SELECTED_STYLE_MEP).ToString();
                bSucessReadValue = true;
            }
            return bSucessReadValue;
        }

        /// <summary>
        /// Writes the same value name that getLastDiameterSelectedStyle reads, so the two methods
        /// form a pair even though their names differ.
        /// </summary>
        public static void setLastDiameterNameSelectedStyle(string sDiameter)
        {
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            regCategory.SetValue(CONST_S_LAST_DIAMETER_SELECTED_STYLE_MEP, sDiameter);
        }

        /// <summary>
        /// Follows the same read pattern, but the value it keeps belongs to the products view
        /// rather than to a style.
        /// </summary>
        public static bool getLastViewTypeSelectedProducts(ref string sViewType)
        {
            bool bSucessReadValue = false;
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            if (regCategory.ValueCount > 0 && (regCategory.GetValue(CONST_S_LAST_VIEW_TYPE_SELECTED_PRODUCTS_MEP) != null))
            {
                sViewType = regCategory.GetValue(CONST_S_LAST_VIEW_TYPE_SELECTED_PRODUCTS_MEP).ToString();
                bSucessReadValue = true;
            }
            return bSucessReadValue;
        }

        public static void setLastViewTypeSelectedProducts(string sViewType)
        {
            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            RegistryKey regCategory = regRootCAD.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_SHARED_MEP);

            regCategory.SetValue(CONST_S_LAST_VIEW_TYPE_SELECTED_PRODUCTS_MEP, sViewType);
        }

        /// <summary>
        /// Stores a property per line and per nominal diameter under StyleDialog\&lt;line
        /// GUID&gt;\&lt;diameter&gt;. It does nothing if any of the three key parts is null, empty
        /// or whitespace.
        /// </summary>
        public static void setLastStylePropertyChanged(string sLineGUID, string sNominalDiameter, string sPropertyID, string sPropertyValue)
        {
            // Trim().Length == 0 catches whitespace-only parts such as " ", which IsNullOrEmpty
            // lets through. IsNullOrEmpty runs first, so Trim is never called on null. The
            // property value itself is not checked.
            if (string.IsNullOrEmpty(sLineGUID) || sLineGUID.Trim().Length == 0 ||
                string.IsNullOrEmpty(sPropertyID) || sPropertyID.Trim().Length == 0 ||
                string.IsNullOrEmpty(sNominalDiameter) || sNominalDiameter.Trim().Length == 0)
            {
                return;
            }

            RegistryKey regRootCAD = Registry.CurrentUser.CreateSubKey(ServiceRegistryMEP.CONST_S_REGISTRY_ROOT_MEP);
            // For example, line GUID "g1" and diameter "20" open StyleDialog\g1\20 under the root,
            // and any missing level is created. A part that contains a backslash adds extra
            // levels.
            RegistryKey regCategory = regRootCAD.CreateSubKey(CONST_S_REGISTRY_SHARED_MEP_STYLE_DIALOG + "\\" + sLineGUID + "\\" + sNominalDiameter );

            // The property ID becomes the value name, so each property of a given line and
            // diameter is one value, and a later change replaces it. A null property value makes
            // SetValue throw an ArgumentNullException.
            regCategory.SetValue(sPropertyID, sPropertyValue);
        }

        /// <summary>
        /// Has no argument checks, unlike the setter. Empty key parts collapse the path. The cast
        /// throws InvalidCastException if the stored value is not a string, and a missing value
        /// returns null.
        /// </summary>
        public static string getPropertyData(string sLineGUID, string sNominalDiameter, string sPropName)
        {
            // Builds the full path as one string. It reaches the same key the setter writes for
            // the same line GUID and diameter, and a read creates that key if it is missing.
            RegistryKey regHistory = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_ROOT_MEP + @"\" + CONST_S_REGISTRY_SHARED_MEP_STYLE_DIALOG + @"\" + sLineGUID + @"\" + sNominalDiameter);
            return (string)regHistory.GetValue(sPropName);
        }
    }
}
