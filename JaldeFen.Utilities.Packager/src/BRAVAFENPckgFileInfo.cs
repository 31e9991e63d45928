/*
 * A package file info that adds a last-write time, a free-form unique number and a root path used
 * to make the stored FilePath relative. SetFile records the UTC last-write time before handing the
 * stream to the base type. SetFilePath trims the root off whatever path the base stores, and
 * IsNewer compares the recorded times.
 */
using System;
using System.IO;

namespace JaldeFen.Utilities.Packager
{
    [Serializable]
    public class BRAVAFENPckgFileInfo : PelviNex.BRAVAFENFileInfo, IDisposable
    {
        protected DateTime _dtLastModified;
        private string _sRootPath;
        private string _sUniqueNumber = string.Empty;
        public BRAVAFENPckgFileInfo() : base() { }
        public BRAVAFENPckgFileInfo(string sRootPath)
            : base()
        {
            this._sRootPath = sRootPath;
        }
        public BRAVAFENPckgFileInfo(string sRootPath, FileStream objStream)
        {
            this._sRootPath = sRootPath;
            this.SetFile(objStream);
        }

        public override void SetFile(FileStream objFile)
        {
            // Directory.GetLastWriteTimeUtc also accepts a file path, so this reads the time of
            // the stream's file.
            this._dtLastModified = Directory.GetLastWriteTimeUtc(objFile.Name);
            base.SetFile(objFile);
        }

        public void SetFileNameInfo(string sFilePath)
        {
            this._sRootPath = sFilePath;
            this.SetFilePath(sFilePath);
        }

        public DateTime LastModified
        {
            get { return _dtLastModified; }
            set { _dtLastModified = value; }
        }

        public string UniqueNumber
        {
            get { return _sUniqueNumber; }
            set { _sUniqueNumber = value; }
        }

        /// <summary>
        /// The comparison is strict, so equal times count as not newer.
        /// </summary>
        public bool IsNewer(BRAVAFENPckgFileInfo objComparedInfo)
        {
            return this.LastModified > objComparedInfo.LastModified;
        }
        public bool IsNewer(DateTime dtLastUpdate)
        {
            return this.LastModified > dtLastUpdate;
        }
        protected override void SetFilePath(string sFileFullPath)
        {
            base.SetFilePath(sFileFullPath);
            try
            {
                // With root C:\src\, trimming gives C:\src, so C:\src\bin becomes \bin and then
                // bin. An empty or slashes-only root makes Replace throw ArgumentException, which
                // leaves the path as the base set it.
                this._sFilePath = _sFilePath.Replace(_sRootPath.Trim(@"\/".ToCharArray()), @"").TrimStart(@"\/".ToCharArray());
            }
            catch (ArgumentException) { }
        }
        #region IDisposable Membres

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            GC.Collect();
        }

        #endregion
    }
}
