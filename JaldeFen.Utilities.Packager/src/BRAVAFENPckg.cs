/*
 * Holds a set of package files together with a header describing them, and derives smaller
 * packages from it by comparing headers. Files live in a serialized list. A key-to-index map and
 * an array snapshot are not serialized, and they are rebuilt from the list for derived packages
 * and after deserialization. Each add, replace or remove keeps the list, the map, the snapshot and
 * the header's current file infos in step. Derived packages take the same file object references
 * as their source rather than copies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PelviNex;
using System.IO;

namespace JaldeFen.Utilities.Packager
{
    [Serializable]
    public class BRAVAFENPckg : IDisposable, IDeserializationCallback
    {
        private BRAVAFENPckgHeader _objHeader;
        /// <summary>
        /// Map values are positions in this list, keyed by FilePath\Name.
        /// </summary>
        private List<BRAVAFENPckgFile> _lstCurrentFiles;
        [NonSerialized]
        private Dictionary<string, int> _mapFilesPositionByName;
        [NonSerialized]
        private BRAVAFENPckgFile[] _arrFiles;

        /// <summary>
        /// Serialized with the package. Deserialize sets it to the temp folder that was used.
        /// </summary>
        private string _sDeserializedOn;

        public BRAVAFENPckg()
        {
            this._lstCurrentFiles = new List<BRAVAFENPckgFile>();
            this._mapFilesPositionByName = new Dictionary<string, int>();
            _objHeader = new BRAVAFENPckgHeader();
        }

        public BRAVAFENPckgHeader GetDiffHeader(BRAVAFENPckgHeader objComparedHeader)
        {
            List<BRAVAFENPckgFileInfo> lstNewFilesInfos = new List<BRAVAFENPckgFileInfo>();
            List<BRAVAFENPckgFileInfo> lstOldFilesInfos = new List<BRAVAFENPckgFileInfo>();
            _objHeader.FillComparisonLists(objComparedHeader, lstNewFilesInfos, lstOldFilesInfos);
            return _objHeader.GetComparisonNewHeader(lstNewFilesInfos, lstOldFilesInfos);
        }
        public BRAVAFENPckg GetDiffPackage(BRAVAFENPckgHeader objComparedHeader)
        {
            BRAVAFENPckg objNewPackage = new BRAVAFENPckg();
            objNewPackage.Header = GetDiffHeader(objComparedHeader);
            this.LoadNewPackageFiles(objNewPackage);
            return objNewPackage;
        }
        /// <summary>
        /// When the changes header has as many current and removed infos as this package's header,
        /// this same instance is returned. Changes made to the result then also change this
        /// package.
        /// </summary>
        public BRAVAFENPckg GetChangesPackage(BRAVAFENPckgHeader objComparedHeader)
        {
            BRAVAFENPckgHeader objNewHeader = _objHeader.GetChangesHeader(objComparedHeader);
            if (this._objHeader.ArrayCurrentFileInfos.Length != objNewHeader.ArrayCurrentFileInfos.Length ||
                this._objHeader.ArrayRemovedFileInfos.Length != objNewHeader.ArrayRemovedFileInfos.Length)
            {
                BRAVAFENPckg objNewObjectPack = new BRAVAFENPckg();
                objNewObjectPack.Header = objNewHeader;
                this.LoadNewPackageFiles(objNewObjectPack);
                return objNewObjectPack;
            }
            else
                return this;
        }
        /// <summary>
        /// Each file listed in the new header's current infos is looked up here by key, and a
        /// missing one throws KeyNotFoundException. The final rebuild is what makes the new
        /// package's indexer and ArrayCurrentFiles usable.
        /// </summary>
        private void LoadNewPackageFiles(BRAVAFENPckg objNewPack)
        {
            foreach (BRAVAFENPckgFileInfo objFileInfo in objNewPack.Header.ArrayCurrentFileInfos)
            {
                int nPos = this._mapFilesPositionByName[this.GetKey(objFileInfo)];
                BRAVAFENPckgFile objFile = this._lstCurrentFiles[nPos];
                objNewPack._lstCurrentFiles.Add(objFile);
            }
            objNewPack.ReloadNonSerializedInfo();
        }

        /// <summary>
        /// Takes a key in FilePath\Name form, for example bin\a.dll, and throws
        /// KeyNotFoundException when no file has it.
        /// </summary>
        public BRAVAFENPckgFile this[string sRelativeFilePath]
        {
            get
            {
                int nPos = this._mapFilesPositionByName[sRelativeFilePath];
                return this._lstCurrentFiles[nPos];
            }
        }

        /// <summary>
        /// If the key is already present, the new file replaces the old one at the same position
        /// and the header's current infos are rebuilt. Otherwise its info is added to the header
        /// and the file is appended, mapped to the last index.
        /// </summary>
        public void AddNewFile(BRAVAFENPckgFile objFile)
        {
            //check if this file already exists
            try
            {
                int nPos = this._mapFilesPositionByName[this.GetKey(objFile.FileInfo)];
                this._lstCurrentFiles[nPos] = objFile;
                this.ReloadHeaderCurrentFiles();
            }
            catch (KeyNotFoundException)
            {
                this.Header.AddFile((BRAVAFENPckgFileInfo)objFile.FileInfo);
                this._lstCurrentFiles.Add(objFile);
                this._mapFilesPositionByName.Add(this.GetKey(objFile.FileInfo), this._lstCurrentFiles.Count - 1);
            }
            this._arrFiles = this._lstCurrentFiles.ToArray();
        }
        public void RemoveFile(BRAVAFENPckgFileInfo objFileInfo)
        {
            string sKey = this.GetKey(objFileInfo);
            if (this._mapFilesPositionByName.ContainsKey(sKey))
            {
                // RemoveAt shifts every later file down one place, so the map is rebuilt from
                // scratch. Removing index 1 of a, b, c leaves c at index 1, not 2.
                this._lstCurrentFiles.RemoveAt(this._mapFilesPositionByName[sKey]);
                this._objHeader.RemoveFile(objFileInfo);
                this.ChangeCurrentFiles(this._lstCurrentFiles.ToArray());
            }
        }

        private void ReloadNonSerializedInfo()
        {
            this._mapFilesPositionByName = new Dictionary<string, int>();
            this._arrFiles = this._lstCurrentFiles.ToArray();
            for (int n = 0; n < this._lstCurrentFiles.Count; n++)
            {
                BRAVAFENPckgFile objFile = this._lstCurrentFiles[n];
                this._mapFilesPositionByName.Add(GetKey(objFile.FileInfo), n);
            }
        }

        /// <summary>
        /// The incoming array is read after Clear, so passing the current snapshot still works
        /// because it is a separate array. Two files with the same key make Dictionary.Add throw
        /// ArgumentException. Only the header's current infos are rewritten, and its removed infos
        /// are kept.
        /// </summary>
        private void ChangeCurrentFiles(BRAVAFENPckgFile[] arrFiles)
        {
            this._lstCurrentFiles.Clear();
            this._mapFilesPositionByName.Clear();
            this._lstCurrentFiles.AddRange(arrFiles);
            this._arrFiles = this._lstCurrentFiles.ToArray();
            for (int n = 0; n < this._lstCurrentFiles.Count; n++)
            {
                BRAVAFENPckgFile objFile = this._lstCurrentFiles[n];
                this._mapFilesPositionByName.Add(GetKey(objFile.FileInfo), n);
            }
            ReloadHeaderCurrentFiles();
        }
        private void ReloadHeaderCurrentFiles()
        {
            List<BRAVAFENPckgFileInfo> lstCurrentFilesInfo = new List<BRAVAFENPckgFileInfo>();
            foreach (BRAVAFENPckgFile objFile in this._lstCurrentFiles)
            {
                lstCurrentFilesInfo.Add((BRAVAFENPckgFileInfo)objFile.FileInfo);
            }
            _objHeader.ArrayCurrentFileInfos = lstCurrentFilesInfo.ToArray();
        }
        /// <summary>
        /// This is the same backslash join used for disk paths, without the root.
        /// </summary>
        private string GetKey(BRAVAFENFileInfo objInfo)
        {
            return objInfo.FilePath + @"\" + objInfo.Name;
        }

        public BRAVAFENPckgHeader Header
        {
            get { return _objHeader; }
            set { _objHeader = value; }
        }

        public BRAVAFENPckgFile[] ArrayCurrentFiles
        {
            get { return _arrFiles; }
            set
            {
                this.ChangeCurrentFiles(value);
            }
        }
        public string GetDeserializedPath() { return _sDeserializedOn; }
        public void SetDeserializedPath(string sDeserializedOn) { this._sDeserializedOn = sDeserializedOn; }

        #region IDisposable Members

        /// <summary>
        /// Files shared with a derived package are disposed for both packages.
        /// </summary>
        public void Dispose()
        {
            foreach (BRAVAFENPckgFile objFile in this._lstCurrentFiles)
                objFile.Dispose();
            GC.SuppressFinalize(_lstCurrentFiles);
            GC.SuppressFinalize(this);
            GC.Collect();
        }

        #endregion

        #region IDeserializationCallback Members

        /// <summary>
        /// Runs after the formatter has rebuilt the object graph. It restores the map and the
        /// snapshot, which were not serialized.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            this.ReloadNonSerializedInfo();
        }

        #endregion
    }
}
