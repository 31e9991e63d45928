/*
 * Typed window and Warehouse settings over a JaldeFenAppSettings store keyed by property name,
 * with every value held as a string. Booleans parse with bool.TryParse and fall back to false.
 * Grid lengths go through one shared GridLengthConverter in invariant form and default to one
 * star. The interval parses as an int, with 0 when it is missing or malformed, and setters store
 * null strings as empty.
 */
using System.Windows;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The user's window and Warehouse settings, kept in the user settings file of the product.
    /// </summary>
    public class PELRIMEXUserSettings : JaldeFenAppSettings
    {
        /// <summary>
        /// The invariant string form keeps stored widths such as "2*" or "150" the same whatever
        /// the user's culture.
        /// </summary>
        private static readonly GridLengthConverter _objGridLengthConverter = new GridLengthConverter();

        public PELRIMEXUserSettings(string sSettingsFilePath) : base(sSettingsFilePath)
        {
        }

        private bool GetBool(string sName)
        {
            bool bValue;
            // Missing, empty or unparsable values such as "yes" read as false; only text that
            // TryParse reads as true, such as "True", gives true.
            return bool.TryParse(GetProperty(sName), out bValue) && bValue;
        }

        private GridLength GetGridLength(string sName)
        {
            string sValue = GetProperty(sName);
            // A missing or empty value gives 1*, an equal share of the space; a stored value the
            // converter rejects is not caught here.
            return string.IsNullOrEmpty(sValue) ? new GridLength(1, GridUnitType.Star) : (GridLength)_objGridLengthConverter.ConvertFromInvariantString(sValue);
        }

        public string FavoritesWindow_LastGroupSelected
        {
            get { return GetProperty("FavoritesWindow_LastGroupSelected"); }
            set { SetProperty("FavoritesWindow_LastGroupSelected", value ?? string.Empty); }
        }

        public bool FavoritesWindow_VerticalOrientation
        {
            get { return GetBool("FavoritesWindow_VerticalOrientation"); }
            set { SetProperty("FavoritesWindow_VerticalOrientation", value); }
        }

        public GridLength SelectFinishWindow_LeftPane_Width
        {
            get { return GetGridLength("SelectFinishWindow_LeftPane_Width"); }
            set { SetProperty("SelectFinishWindow_LeftPane_Width", _objGridLengthConverter.ConvertToInvariantString(value)); }
        }

        public GridLength SelectFinishWindow_RightPane_Width
        {
            get { return GetGridLength("SelectFinishWindow_RightPane_Width"); }
            set { SetProperty("SelectFinishWindow_RightPane_Width", _objGridLengthConverter.ConvertToInvariantString(value)); }
        }

        public int Warehouse_CheckMessagesInterval
        {
            // TryParse leaves 0 on failure, so a missing interval reads as 0.
            get { int iValue; int.TryParse(GetProperty("Warehouse_CheckMessagesInterval"), out iValue); return iValue; }
            set { SetProperty("Warehouse_CheckMessagesInterval", value); }
        }

        public bool Warehouse_LeaveMessageOnServer
        {
            get { return GetBool("Warehouse_LeaveMessageOnServer"); }
            set { SetProperty("Warehouse_LeaveMessageOnServer", value); }
        }

        public string Warehouse_WarehouseUser
        {
            get { return GetProperty("Warehouse_WarehouseUser") ?? string.Empty; }
            set { SetProperty("Warehouse_WarehouseUser", value ?? string.Empty); }
        }

        public string Warehouse_WarehousePassword
        {
            get { return GetProperty("Warehouse_WarehousePassword") ?? string.Empty; }
            set { SetProperty("Warehouse_WarehousePassword", value ?? string.Empty); }
        }
    }
}
