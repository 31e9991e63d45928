/*
 * Holds the folder, file name and byte length of a file; BRAVAFENFile keeps one of these and uses
 * FilePath and Name to place the file again after deserialization. Both SetFile overloads record
 * the length and then split a full path into folder and name.
 */
using System;
using System.IO;

namespace PelviNex
{
    [Serializable]
    public class BRAVAFENFileInfo
    {
        #region #### protected ####
        protected string _sFilePath;
        /// <summary>
        /// Includes extension
        /// </summary>
        protected string _sName;
        /// <summary>
        /// Byte count, filled from FileStream.Length or from the byte array's length.
        /// </summary>
        protected int _iLength;
        #endregion #### protected ####


        #region #### constructors ####
        public BRAVAFENFileInfo() { }

        public BRAVAFENFileInfo(FileStream objFile)
        {
            SetFile(objFile);
        }
        public BRAVAFENFileInfo(byte[] arrFileBytes, string sFileFullPath)
        {
            SetFile(arrFileBytes, sFileFullPath);
        }
        #endregion #### constructors ####


        /// <summary>
        /// Takes the path from the stream's Name, which for a FileStream is its full path.
        /// </summary>
        public virtual void SetFile(FileStream objFile)
        {
            _iLength = (int)objFile.Length;
            SetFilePath(objFile.Name);
        }

        /// <summary>
        /// Concerning path and file only: inherited uses default values.
        /// </summary>
        /// <param name="arrFileBytes"></param>
        /// <param name="sFileFullPath"></param>
        public virtual void SetFile(byte[] arrFileBytes, string sFileFullPath)
        {
            // Only the array length is kept here; the bytes themselves belong to the content
            // object.
            _iLength = arrFileBytes.Length;
            SetFilePath(sFileFullPath);
        }
        /// <summary>
        /// For example "/data/in/report.pdf" gives FilePath "/data/in" and Name "report.pdf".
        /// </summary>
        protected virtual void SetFilePath(string sFileFullPath)
        {
            _sFilePath = Path.GetDirectoryName(sFileFullPath);
            _sName = Path.GetFileName(sFileFullPath);
        }


        #region #### properties ####
        public string FilePath
        {
            get { return _sFilePath; }
            set { _sFilePath = value; }
        }
        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        public int Length
        {
            get { return _iLength; }
            set { _iLength = value; }
        }
        #endregion #### properties ####
    }
}
