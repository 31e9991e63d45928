using System.Globalization;
using System.Reflection;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;

namespace PELRIMEX.Common.Interface.Services
{
    public static class PELRIMEXUtilities
    {
        /// <summary>
        /// Separates the parts (name, number, author, library) of a typical's group name.
        /// </summary>
        public static string GetGroupNameSplitter()
        {
            return "#";
        }

        public static bool IsWindowsInPortuguese()
        {
            return CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "pt";
        }

        /// <summary>
        /// The product's change log entries up to the given version, from the products service.
        /// </summary>
        public static BRAVAFEN_PRODUCT_CHANGE_LOG[] GetProductHistory(string sProductVersion)
        {
            return ServiceWeb.CallProducts(s => s.GetProductChangeLog(ServiceMain.WebServiceKey, sProductVersion));
        }

        public static string GetAssemblyVersion(this Assembly objAssembly)
        {
            return objAssembly.GetName().Version.ToString();
        }

        public static string GetAssemblyCopyright(this Assembly objAssembly)
        {
            var arrAttributes = (AssemblyCopyrightAttribute[])objAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            return arrAttributes.Length == 0 ? string.Empty : arrAttributes[0].Copyright;
        }
    }
}
