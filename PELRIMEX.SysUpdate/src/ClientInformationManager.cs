using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PELRIMEX.SysUpdate
{
    /// <summary>
    /// The install INI file of a product seed (key=value lines) under the local application data,
    /// holding the serial number and the dates of use, and its backup.
    /// </summary>
    internal static class ClientInformationManager
    {
        internal const string CONST_S_SERIAL_NUMBER = "SerialNumber";
        internal const string CONST_S_FIRST_USE = "FirstUse";
        internal const string CONST_S_LAST_USE = "LastUse";
        internal const string CONST_S_WIZARD_SHOWN = "WizardShownOn";
        private const string CONST_S_DATE_FORMAT = "yyyy-MM-dd";

        internal static string GetIniFile(string sProductSeed)
        {
            // A seed of "42" gives <local application data>\JaldeFen\install_42.ini. The seed goes
            // into the file name as it is.
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaldeFen"), "install_" + sProductSeed + ".ini");
        }

        private static Dictionary<string, string> Read(string sProductSeed)
        {
            Dictionary<string, string> mapValues = new Dictionary<string, string>();
            string sFile = GetIniFile(sProductSeed);
            if (File.Exists(sFile))
            {
                foreach (string sLine in File.ReadAllLines(sFile))
                {
                    // Only the first '=' splits the line, so a value may hold '='. Lines without
                    // '=', or starting with it, are skipped. A repeated key keeps its last value.
                    int iSeparator = sLine.IndexOf('=');
                    if (iSeparator > 0) mapValues[sLine.Substring(0, iSeparator)] = sLine.Substring(iSeparator + 1);
                }
            }
            return mapValues;
        }

        internal static string GetValue(string sProductSeed, string sKey)
        {
            string sValue;
            // A missing file or key gives an empty string.
            return Read(sProductSeed).TryGetValue(sKey, out sValue) ? sValue : String.Empty;
        }

        internal static void SetValue(string sProductSeed, string sKey, string sValue)
        {
            // The whole file is rewritten from what Read kept. Skipped lines are dropped, and a
            // repeated key is written once.
            Dictionary<string, string> mapValues = Read(sProductSeed);
            mapValues[sKey] = sValue;

            List<string> lstLines = new List<string>();
            foreach (KeyValuePair<string, string> kvp in mapValues) lstLines.Add(kvp.Key + "=" + kvp.Value);

            string sFile = GetIniFile(sProductSeed);
            // File.WriteAllLines does not create the folder, so the first write has to create it.
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            File.WriteAllLines(sFile, lstLines.ToArray());
        }

        /// <summary>MinValue when the date was never recorded.</summary>
        internal static DateTime GetDate(string sProductSeed, string sKey)
        {
            DateTime dtValue;
            // Only exact yyyy-MM-dd text parses. An empty or any other value gives MinValue.
            return DateTime.TryParseExact(GetValue(sProductSeed, sKey), CONST_S_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue) ? dtValue : DateTime.MinValue;
        }

        internal static void SetDate(string sProductSeed, string sKey, DateTime dtValue)
        {
            // MinValue is stored as an empty value, which GetDate reads back as MinValue. The time
            // of day is dropped.
            SetValue(sProductSeed, sKey, dtValue == DateTime.MinValue ? String.Empty : dtValue.ToString(CONST_S_DATE_FORMAT, CultureInfo.InvariantCulture));
        }

        internal static void SetSerialNumberToInstallIniFile(string sProductSeed, string sSerialNumber)
        {
            SetValue(sProductSeed, CONST_S_SERIAL_NUMBER, sSerialNumber);
        }

        internal static string GetSerialNumber(string sProductSeed)
        {
            return GetValue(sProductSeed, CONST_S_SERIAL_NUMBER);
        }

        /// <summary>Copies the install file next to itself as a .bak.</summary>
        internal static void CreateBackupFile(PELRIMEXActivationDataVO objActivationInfo)
        {
            string sFile = GetIniFile(objActivationInfo.ProductSeed);
            // An existing backup is overwritten. File.Copy throws when the install file does not
            // exist yet.
            File.Copy(sFile, sFile + ".bak", true);
        }
    }
}
