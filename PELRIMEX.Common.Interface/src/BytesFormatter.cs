using System.Globalization;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Shows a byte count in the largest unit that keeps it at or above one (bytes, KB, MB, GB).
    /// </summary>
    public static class BytesFormatter
    {
        private static readonly string[] ARR_S_UNITS = { "bytes", "KB", "MB", "GB", "TB" };

        public static string FormatBytes(long lBytes)
        {
            double dValue = lBytes;
            int iUnit = 0;
            while (dValue >= 1024 && iUnit < ARR_S_UNITS.Length - 1)
            {
                dValue /= 1024;
                iUnit++;
            }
            return iUnit == 0 ? lBytes.ToString(CultureInfo.CurrentCulture) + " " + ARR_S_UNITS[0] : dValue.ToString("0.#", CultureInfo.CurrentCulture) + " " + ARR_S_UNITS[iUnit];
        }
    }
}
