/*
 * Wraps a DirectoryInfo for one path and returns the files it lists as ZlpFileInfo objects built
 * from each full name.
 */
using System.IO;
using System.Linq;

namespace PELRIMEX.Core.Utils.IOLongPaths
{
    public class ZlpDirectoryInfo
    {
        private readonly DirectoryInfo _objInfo;

        public ZlpDirectoryInfo(string sPath) { _objInfo = new DirectoryInfo(sPath); }

        public string FullName { get { return _objInfo.FullName; } }
        public string Name { get { return _objInfo.Name; } }
        /// <summary>
        /// Refresh runs first, so the answer reflects the disk now and not the state cached when
        /// the info was first read.
        /// </summary>
        public bool Exists { get { _objInfo.Refresh(); return _objInfo.Exists; } }

        public void Delete(bool bRecursive) { _objInfo.Delete(bRecursive); }

        public ZlpFileInfo[] GetFiles(string sPattern, SearchOption eOption)
        {
            return _objInfo.GetFiles(sPattern, eOption).Select(o => new ZlpFileInfo(o.FullName)).ToArray();
        }
    }
}
