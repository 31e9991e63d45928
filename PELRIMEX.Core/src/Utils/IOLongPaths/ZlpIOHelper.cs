/*
 * Static file and folder operations that pass straight to File and Directory. The listing methods
 * wrap each returned path in a ZlpFileInfo or ZlpDirectoryInfo.
 */
using System.IO;
using System.Linq;

namespace PELRIMEX.Core.Utils.IOLongPaths
{
    /// <summary>
    /// Long-path file helpers; here plain System.IO does the work.
    /// </summary>
    public static class ZlpIOHelper
    {
        public static bool FileExists(string sPath) { return File.Exists(sPath); }

        public static bool DirectoryExists(string sPath) { return Directory.Exists(sPath); }

        public static void CreateDirectory(string sPath) { Directory.CreateDirectory(sPath); }

        public static void DeleteFile(string sPath) { File.Delete(sPath); }

        /// <summary>
        /// File.Move throws if the destination already exists.
        /// </summary>
        public static void MoveFile(string sSource, string sDestination) { File.Move(sSource, sDestination); }

        /// <summary>
        /// With bOverwrite false, an existing destination makes File.Copy throw.
        /// </summary>
        public static void CopyFile(string sSource, string sDestination, bool bOverwrite) { File.Copy(sSource, sDestination, bOverwrite); }

        public static FileStream Open(string sPath, FileMode eMode) { return File.Open(sPath, eMode); }

        /// <summary>
        /// Lists the top folder only, in the order Directory.GetFiles returns, which is not
        /// necessarily sorted.
        /// </summary>
        public static ZlpFileInfo[] GetFiles(string sPath, string sPattern)
        {
            return Directory.GetFiles(sPath, sPattern).Select(s => new ZlpFileInfo(s)).ToArray();
        }

        public static ZlpDirectoryInfo[] GetDirectories(string sPath)
        {
            return Directory.GetDirectories(sPath).Select(s => new ZlpDirectoryInfo(s)).ToArray();
        }
    }
}
