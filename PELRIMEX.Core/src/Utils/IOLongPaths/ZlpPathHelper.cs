using System.IO;

namespace PELRIMEX.Core.Utils.IOLongPaths
{
    public static class ZlpPathHelper
    {
        // Like ZetaLongPaths, a second part that starts with a separator is joined under the first, not taken as a root.
        public static string Combine(string sPath1, string sPath2) { return Path.Combine(sPath1, sPath2.TrimStart('\\', '/')); }

        public static string GetDirectoryNameFromFilePath(string sPath) { return Path.GetDirectoryName(sPath); }

        public static string GetFileNameFromFilePath(string sPath) { return Path.GetFileName(sPath); }
    }
}
