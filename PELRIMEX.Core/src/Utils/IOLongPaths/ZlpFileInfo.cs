/*
 * Wraps a FileInfo for one path and exposes its name, size, times and parent folder.
 */
using System;
using System.IO;

namespace PELRIMEX.Core.Utils.IOLongPaths
{
    public class ZlpFileInfo
    {
        private readonly FileInfo _objInfo;

        public ZlpFileInfo(string sPath) { _objInfo = new FileInfo(sPath); }

        public string FullName { get { return _objInfo.FullName; } }
        public string Name { get { return _objInfo.Name; } }
        /// <summary>
        /// Refresh runs first, so the answer reflects the disk at the time of the call.
        /// </summary>
        public bool Exists { get { _objInfo.Refresh(); return _objInfo.Exists; } }
        /// <summary>
        /// Length and the times come from FileInfo's cached state, which is filled on first access
        /// and renewed only by Exists.
        /// </summary>
        public long Length { get { return _objInfo.Length; } }
        public DateTime LastWriteTime { get { return _objInfo.LastWriteTime; } }
        public DateTime LastWriteTimeUtc { get { return _objInfo.LastWriteTimeUtc; } }
        public DateTime CreationTime { get { return _objInfo.CreationTime; } }
        /// <summary>
        /// Builds a new wrapper on each read.
        /// </summary>
        public ZlpDirectoryInfo Directory { get { return new ZlpDirectoryInfo(_objInfo.DirectoryName); } }
    }
}
