using System.Globalization;
using System.Reflection;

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
