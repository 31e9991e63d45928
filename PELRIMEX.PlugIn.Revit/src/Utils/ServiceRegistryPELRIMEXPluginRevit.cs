/*
 * Reads and writes plugin settings as string values in the Windows registry and converts them to
 * InsertMode, TypeProduct and a trial day count. Reads go to the current user's hive first, and
 * the product type falls back to the local machine hive. Each getter turns a missing or
 * non-numeric value into a default instead of failing. The setters let registry exceptions reach
 * the caller.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using Microsoft.Win32;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    public class ServiceRegistryPELRIMEXPluginRevit : ServiceRegistryCommon
    {
        // Registry keys
        private const string CONST_S_INSERT_MODE = "INSERT_MODE";
        private const string CONST_S_TYPE_PRODUCT = "TypeProduct";
        private const string CONST_S_TRIALDAY_KEY = "LAIRT";
        private const string CONST_S_PRODUCT_REG_ROOT = @"SOFTWARE\jaldefen\jaldefen ralmetec 2015 for Revit";

        #region Static constructor

        /// <summary>
        /// Initializes static members of the <see cref="ServiceRegistryPELRIMEXPluginRevit"/> class.
        /// </summary>
        static ServiceRegistryPELRIMEXPluginRevit()
        {
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="ServiceRegistryPELRIMEXPluginRevit"/> class from being created.
        /// </summary>
        protected ServiceRegistryPELRIMEXPluginRevit()
        {
        }

        #endregion

        /// <summary>
        /// Returns null when the key or the value is missing; for a missing value, GetValue gives
        /// null and the resulting ToString exception is caught.
        /// </summary>
        protected static string GetRegPropertyFromLocalMachine(string sRegistryRoot, string sKey)
        {
            try
            {
                RegistryKey objProductHKLMKey = Registry.LocalMachine.OpenSubKey(sRegistryRoot);
                if (objProductHKLMKey != null)
                {
                    return objProductHKLMKey.GetValue(sKey).ToString();
                }
                return null;
            }
            catch (Exception) { }
            return null;
        }

        protected static string GetRegProperty(string sRegistryRoot, string sKey)
        {
            try
            {
                // CreateSubKey opens the key or creates it if absent, so even a read leaves the
                // key in place under the current user.
                RegistryKey objProductKey = Registry.CurrentUser.CreateSubKey(sRegistryRoot);
                return objProductKey.GetValue(sKey).ToString();
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Creates the key when needed, and exceptions are not caught here.
        /// </summary>
        protected static void SetRegProperty(string sRegistryRoot, string sKey, string sValue)
        {
            RegistryKey objProductKey = Registry.CurrentUser.CreateSubKey(sRegistryRoot);
            objProductKey.SetValue(sKey, sValue);
        }


        public static void SetInsertMode(InsertMode nValue)
        {
            SetRegProperty(CONST_S_INSERT_MODE, ((int)nValue).ToString());
        }

        public static InsertMode GetInsertMode(UIApplication objRevit)
        {
            string sValue = GetRegProperty(CONST_S_INSERT_MODE);
            InsertMode nValue;
            int iValue;
            // A missing or non-numeric stored value gives Quick, and any other number is cast to
            // InsertMode as it stands.
            if (!int.TryParse(sValue, out iValue))
            {
                nValue = InsertMode.Quick;
            }
            else
            {
                nValue = (InsertMode)iValue;
            }

            // On the MEP product, Quick is replaced by Normal, so Quick is never returned there.
            if (objRevit.Application.Product == ProductType.MEP && nValue == InsertMode.Quick)
            {
                //for project structural always is MEP_Structure
                nValue = InsertMode.Normal;
            }

            return nValue;

        }

        public static void SetTypeProduct(TypeProduct nValue)
        {
            SetRegProperty(CONST_S_PRODUCT_REG_ROOT, CONST_S_TYPE_PRODUCT, ((int)nValue).ToString());
        }

        public static TypeProduct GetTypeProduct()
        {
            //First take from Hkey current user esle from Hkey local machine
            string sValue = GetRegProperty(CONST_S_PRODUCT_REG_ROOT, CONST_S_TYPE_PRODUCT);
            // An empty or missing current-user value falls back to the machine-wide one.
            if (string.IsNullOrEmpty(sValue))
            {
                sValue = GetRegPropertyFromLocalMachine(CONST_S_PRODUCT_REG_ROOT, CONST_S_TYPE_PRODUCT);
            }

            TypeProduct nValue;
            int iValue;
            // A value that is missing in both hives, or not numeric, gives TypeProduct.None.
            if (!int.TryParse(sValue, out iValue))
            {
                nValue = TypeProduct.None;
            }
            else
            {
                nValue = (TypeProduct)iValue;
            }

            return nValue;
        }

        internal static void SetTrialDays(int iValue)
        {
            SetRegProperty(CONST_S_PRODUCT_REG_ROOT, CONST_S_TRIALDAY_KEY, iValue.ToString());
        }
        internal static int GetTrialDays()
        {
            //Take from Hkey current user
            string sValue = GetRegProperty(CONST_S_PRODUCT_REG_ROOT, CONST_S_TRIALDAY_KEY);
            // A missing, empty or non-numeric value gives 0, the same result as no trial granted.
            if (string.IsNullOrEmpty(sValue))
            {
                return 0;
            }

            int iValue = 0;
            if (int.TryParse(sValue, out iValue))
            {
                return iValue;
            }

            return 0;
        }

    }
}
