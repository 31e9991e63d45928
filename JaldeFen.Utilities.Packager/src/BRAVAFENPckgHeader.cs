using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JaldeFen.Utilities.Packager
{
    /// <summary>
    /// Representation of a packager header.
    /// </summary>
    [Serializable]
    public class BRAVAFENPckgHeader: IDeserializationCallback
    {
        private String _sProductName;
        private String _sProductGUID;
        private String _sVersionDescription;
        private String _sVersionMajorCode;
        private String _sVersionMinorCode;
        private DateTime _dtVersionDate;

        private List<BRAVAFENPckgFileInfo> _lstCurrentFiles;
        private List<BRAVAFENPckgFileInfo> _lstRemovedFiles;
        /// <summary>
        /// The maps and arrays are not serialized; OnDeserialization rebuilds them from the two
        /// lists, so the lists are the only source of truth.
        /// </summary>
        [NonSerialized]
        private Dictionary<String, Int32> _mapCurrentFiles;
        [NonSerialized]
        private BRAVAFENPckgFileInfo[] _arrCurrentFiles;
        [NonSerialized]
        private Dictionary<String, Int32> _mapRemovedFiles;
        [NonSerialized]
        private BRAVAFENPckgFileInfo[] _arrRemovedFiles;

        public BRAVAFENPckgHeader()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize must run first because the Change methods clear and fill lists and maps that
        /// it creates.
        /// </summary>
        public BRAVAFENPckgHeader(BRAVAFENPckgFileInfo[] arrCurrentFiles, BRAVAFENPckgFileInfo[] arrRemovedFiles)
        {
            Initialize();

            ChangeCurrentFiles(arrCurrentFiles);
            ChangeRemovedFiles(arrRemovedFiles);
        }

        private void Initialize()
        {
            _lstCurrentFiles = new List<BRAVAFENPckgFileInfo>();
            _lstRemovedFiles = new List<BRAVAFENPckgFileInfo>();
            _mapCurrentFiles = new Dictionary<string, int>();
            _mapRemovedFiles = new Dictionary<string, int>();
            _sVersionMajorCode = "1.0";
            _sVersionMinorCode = "0.0";
        }

        /// <summary>
        /// Informs if a File Information is represented on this header.
        /// </summary>
        /// <param name="objFileInfo">File Information to be represented.</param>
        /// <returns>True if file is represented by Current file list, false if otherwise.</returns>
        public Boolean Exists(BRAVAFENPckgFileInfo objFileInfo)
        {
            try
            {
                // Stored indices are never negative, so this is true whenever the key is present;
                // a missing key is reported through the catch.
                return (_mapCurrentFiles[GetKey(objFileInfo)] > -1);
            }
            catch (KeyNotFoundException)
            {
                return (false);
            }
        }

        /// <summary>
        /// Informs if a file is represented on this header.
        /// </summary>
        /// <param name="objFile">File to be represented.</param>
        /// <returns>True if file is represented by Current file list, false if otherwise.</returns>
        public Boolean Exists(BRAVAFENPckgFile objFile)
        {
            return(Exists((BRAVAFENPckgFileInfo)(objFile.FileInfo)));
        }

        /// <summary>
        /// Get a File Information represented by this header according to a given attribute.
        /// </summary>
        /// <param name="objFileInfo">File Information carrying the attribute to be compared.</param>
        /// <returns>Corresponding File Information of the found comparison; throws KeyNotFoundException otherwise.</returns>
        public BRAVAFENPckgFileInfo GetFileInfo(BRAVAFENPckgFileInfo objFileInfo)
        {
            return (_lstCurrentFiles[_mapCurrentFiles[GetKey(objFileInfo)]]);
        }

        /// <summary>
        /// Get a File Information represented by this header according to a given attribute.
        /// </summary>
        /// <param name="objFile">File carrying the attribute to be compared.</param>
        /// <returns>Corresponding File Information of the found comparison; throws KeyNotFoundException otherwise.</returns>
        public BRAVAFENPckgFileInfo GetFileInfo(BRAVAFENPckgFile objFile)
        {
            return (GetFileInfo((BRAVAFENPckgFileInfo)(objFile.FileInfo)));
        }

        /// <summary>
        /// Get the uncompressed overall size of all files represented by this package.
        /// </summary>
        public Int32 GetFullSize()
        {
            // Sums Length as Int32, for example files of 100 and 250 give 350.
            Int32 iRetorno;

            iRetorno = 0;
            foreach (BRAVAFENPckgFileInfo objFileInfo in _lstCurrentFiles)
                iRetorno = iRetorno + objFileInfo.Length;

            return (iRetorno);
        }

        /// <summary>
        /// Add a File to the Remove File List.
        /// </summary>
        /// <param name="objToBeRemoved">Information of the file to be removed.</param>
        public void RemoveFile(BRAVAFENPckgFileInfo objToBeRemoved)
        {
            String strKey = GetKey(objToBeRemoved);

            // A file already on the remove list is ignored, and the first entry for that key is
            // kept.
            if (!_mapRemovedFiles.ContainsKey(strKey))
            {
                //Enter file on the remove list
                _lstRemovedFiles.Add(objToBeRemoved);
                _mapRemovedFiles.Add(strKey, _lstRemovedFiles.Count - 1);
                _arrRemovedFiles = _lstRemovedFiles.ToArray();

                //If the file was on the current file list, then remove it
                if (_mapCurrentFiles.ContainsKey(strKey))
                {
                    // RemoveAt shifts every later entry down by one, so the stored indices are
                    // stale until ChangeCurrentFiles rebuilds the map. ToArray copies the list
                    // first, which keeps the entries alive through the Clear inside
                    // ChangeCurrentFiles.
                    _lstCurrentFiles.RemoveAt(_mapCurrentFiles[strKey]);
                    _mapCurrentFiles.Remove(strKey);
                    ChangeCurrentFiles(_lstCurrentFiles.ToArray());
                }
            }
        }

        /// <summary>
        /// Add a file to the Current File List.
        /// </summary>
        /// <param name="objToBeAdd">Information of the file to be added.</param>
        public void AddFile(BRAVAFENPckgFileInfo objToBeAdd)
        {
            String strKey = GetKey(objToBeAdd);

            // A file already on the current list is ignored, even if the new info differs; the
            // existing entry is not replaced.
            if (!_mapCurrentFiles.ContainsKey(strKey))
            {
                //Add the file on the current files list
                _lstCurrentFiles.Add(objToBeAdd);
                _mapCurrentFiles.Add(strKey, _lstCurrentFiles.Count - 1);
                _arrCurrentFiles = _lstCurrentFiles.ToArray();

                if (_mapRemovedFiles.ContainsKey(strKey))
                {
                    // Same as in RemoveFile: the shift of later indices makes the rebuild from a
                    // copy of the list necessary.
                    _lstRemovedFiles.RemoveAt(_mapRemovedFiles[strKey]);
                    _mapRemovedFiles.Remove(strKey);
                    ChangeRemovedFiles(_lstRemovedFiles.ToArray());
                }
            }
        }

        /// <summary>
        /// Replaces the whole current list and rebuilds the key-to-index map. Two entries with the
        /// same path and name make Dictionary.Add throw, and a null array makes AddRange throw.
        /// </summary>
        private void ChangeCurrentFiles(BRAVAFENPckgFileInfo[] arrFiles)
        {
            _lstCurrentFiles.Clear();
            _mapCurrentFiles.Clear();
            _lstCurrentFiles.AddRange(arrFiles);
            _arrCurrentFiles = _lstCurrentFiles.ToArray();
            for (int i = 0; i < _lstCurrentFiles.Count; i++)
            {
                BRAVAFENPckgFileInfo objInfo = _lstCurrentFiles[i];
                _mapCurrentFiles.Add(GetKey(objInfo), i);
            }
        }

        private void ChangeRemovedFiles(BRAVAFENPckgFileInfo[] arrRemovedFiles)
        {
            _lstRemovedFiles.Clear();
            _mapRemovedFiles.Clear();
            _lstRemovedFiles.AddRange(arrRemovedFiles);
            _arrRemovedFiles = _lstRemovedFiles.ToArray();
            for (int i = 0; i < _lstRemovedFiles.Count; i++)
            {
                BRAVAFENPckgFileInfo objInfo = _lstRemovedFiles[i];
                _mapRemovedFiles.Add(GetKey(objInfo), i);
            }
        }

        private void ReloadNonSerializedInfo()
        {
            _mapCurrentFiles = new Dictionary<string, int>();
            _mapRemovedFiles = new Dictionary<string, int>();
            _arrCurrentFiles = _lstCurrentFiles.ToArray();
            for (int i = 0; i < _lstCurrentFiles.Count; i++)
            {
                BRAVAFENPckgFileInfo objInfo = _lstCurrentFiles[i];
                _mapCurrentFiles.Add(GetKey(objInfo), i);
            }

            _arrRemovedFiles = _lstRemovedFiles.ToArray();
            for (int i = 0; i < _lstRemovedFiles.Count; i++)
            {
                BRAVAFENPckgFileInfo objInfo = _lstRemovedFiles[i];
                _mapRemovedFiles.Add(GetKey(objInfo), i);
            }
        }

        ///<summary>Builds a package header that represents the corresponding changes between 'this' and
        ///<para>a given package header.</para></summary>
        ///<param name="objComparedHeader">The package header which hold the base settings for comaparison.</param>         
        ///<returns>A package header that only hold informatios of the changes between 'this' and 'objComparedHeader'.</returns>
        public BRAVAFENPckgHeader GetChangesHeader(BRAVAFENPckgHeader objComparedHeader)
        {
            List<BRAVAFENPckgFileInfo> lstReplaceInfo;
            List<BRAVAFENPckgFileInfo> lstRemoveInfo;

            //Create comparison lists
            lstReplaceInfo = new List<BRAVAFENPckgFileInfo>();
            lstRemoveInfo = new List<BRAVAFENPckgFileInfo>();
            FillComparisonLists(objComparedHeader, lstReplaceInfo, lstRemoveInfo);

            //Drop from the replace list the files that need no update
            for (int i = 0; i < lstReplaceInfo.Count; i++)
            {
                BRAVAFENPckgFileInfo objReplaceInfo = lstReplaceInfo[i];

                //Remove files not newer than the compared version and already present on it
                if (!objReplaceInfo.IsNewer(objComparedHeader.VersionDate) && (objComparedHeader.Exists(objReplaceInfo)))
                {
                    lstReplaceInfo.RemoveAt(i);
                    // Steps back so the element shifted into slot i is not skipped.
                    i--;
                }
            }

            //Return comparison result header
            return (GetComparisonNewHeader(lstReplaceInfo, lstRemoveInfo));
        }

        /// <summary>
        /// Leaves in lstRemoveInfo only the compared header's files that this header lacks, since
        /// those must be deleted. A file found in both is dropped from lstReplaceInfo when this
        /// header's copy is not newer.
        /// </summary>
        internal void FillComparisonLists(BRAVAFENPckgHeader objComparedHeader, List<BRAVAFENPckgFileInfo> lstReplaceInfo, List<BRAVAFENPckgFileInfo> lstRemoveInfo)
        {
            lstReplaceInfo.AddRange(this.ArrayCurrentFileInfos);
            lstRemoveInfo.AddRange(objComparedHeader.ArrayCurrentFileInfos);
            for (int i = 0; i < lstRemoveInfo.Count; i++)
            {
                try
                {
                    BRAVAFENPckgFileInfo objActualInfo;
                    BRAVAFENPckgFileInfo objComparedInfo;

                    objComparedInfo = lstRemoveInfo[i];
                    // GetFileInfo throws KeyNotFoundException for files this header lacks; the
                    // catch then leaves that entry in the remove list.
                    objActualInfo = this.GetFileInfo(objComparedInfo);
                    lstRemoveInfo.RemoveAt(i);
                    // Steps back so the element shifted into slot i is not skipped.
                    i--;
                    if (!objActualInfo.IsNewer(objComparedInfo))
                        lstReplaceInfo.Remove(objActualInfo);
                }
                catch (KeyNotFoundException)
                {
                    //Just continue the loop without any problem
                }
            }
        }

        /// <summary>
        /// The change header takes its identity and version data from this header, not from the
        /// compared one.
        /// </summary>
        internal BRAVAFENPckgHeader GetComparisonNewHeader(List<BRAVAFENPckgFileInfo> lstReplaceInfo, List<BRAVAFENPckgFileInfo> lstRemoveInfo)
        {
            BRAVAFENPckgHeader objNewHeader;

            objNewHeader = new BRAVAFENPckgHeader(lstReplaceInfo.ToArray(), lstRemoveInfo.ToArray());
            objNewHeader.ProductName = this.ProductName;
            objNewHeader.ProductGUID = this.ProductGUID;
            objNewHeader.VersionDescription = this.VersionDescription;
            objNewHeader.VersionDate = this.VersionDate;
            objNewHeader.VersionMajorCode = this.VersionMajorCode;
            objNewHeader.VersionMinorCode = this.VersionMinorCode;

            return (objNewHeader);
        }

        /// <summary>
        /// Key used by both maps, for example FilePath "bin" and Name "a.dll" give "bin\a.dll". The
        /// default comparer is ordinal, so keys differing only in case are distinct files.
        /// </summary>
        private String GetKey(PelviNex.BRAVAFENFileInfo objInfo)
        {
            return (objInfo.FilePath + @"\" + objInfo.Name);
        }

        /// <summary>
        /// Returns the package version string.
        /// </summary>
        /// <returns>The full version string.</returns>
        public String GetVersion()
        {
            // A blank or whitespace minor code yields the major code alone, for example "2.1".
            // VersionMinorCode must not be null here, because Trim would throw.
            if (_sVersionMinorCode.Trim().Length > 0)
                return(String.Format("{0}.{1}", _sVersionMajorCode, _sVersionMinorCode));
            else
                return(_sVersionMajorCode);
        }

        /// <summary>
        /// The package GUID.
        /// </summary>
        public String ProductGUID
        {
            get
            {
                return (_sProductGUID);
            }
            set
            {
                _sProductGUID = value;
            }
        }

        /// <summary>
        /// The product name.
        /// </summary>
        public String ProductName
        {
            get
            {
                return (_sProductName);
            }
            set
            {
                _sProductName = value;
            }
        }

        /// <summary>
        /// The package description.
        /// </summary>
        public String VersionDescription
        {
            get
            {
                return (_sVersionDescription);
            }
            set
            {
                _sVersionDescription = value;
            }
        }

        /// <summary>
        /// The major package version.
        /// </summary>
        public String VersionMajorCode
        {
            get
            {
                return (_sVersionMajorCode);
            }
            set
            {
                _sVersionMajorCode = value;
            }
        }

        /// <summary>
        /// The minor package version.
        /// </summary>
        public String VersionMinorCode
        {
            get
            {
                return (_sVersionMinorCode);
            }
            set
            {
                _sVersionMinorCode = value;
            }
        }

        /// <summary>
        /// The date of generation of the package.
        /// </summary>
        public DateTime VersionDate
        {
            get
            {
                return (_dtVersionDate);
            }
            set
            {
                _dtVersionDate = value;
            }
        }

        /// <summary>
        /// The getter returns a copy, so editing the returned array does not change the header. The
        /// setter rebuilds the lookup map.
        /// </summary>
        public BRAVAFENPckgFileInfo[] ArrayCurrentFileInfos
        {
            get
            {
                return (_lstCurrentFiles.ToArray());
            }
            set
            {
                ChangeCurrentFiles(value);
            }
        }

        /// <summary>
        /// The getter returns a copy. The setter replaces the remove list and rebuilds its map.
        /// </summary>
        public BRAVAFENPckgFileInfo[] ArrayRemovedFileInfos
        {
            get
            {
                return (_lstRemovedFiles.ToArray());
            }
            set
            {
                ChangeRemovedFiles(value);
            }
        }

        #region IDeserializationCallback Members

        /// <summary>
        /// Deserialization does not run the constructor, so without this call both maps stay null
        /// and every lookup fails.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            ReloadNonSerializedInfo();
        }

        #endregion
    }
}
