/*
 * A package file that carries the root folder it was loaded under, so its file info is created as
 * a package file info that can strip that root from its path. The stream and byte constructors
 * store the root before calling SetFile.
 */
using System;
using System.IO;

namespace JaldeFen.Utilities.Packager
{
    [Serializable]
    public class BRAVAFENPckgFile : PelviNex.BRAVAFENFile, IDisposable
    {
        private string _sFileRootPath;

        /// <summary>
        /// Lets the serializer configuration reach the base file type's static deserialization
        /// temp-folder setting.
        /// </summary>
        internal static void DoSetDeserializationRootTempFolder(string sDeserializationRootTempFolder) { PelviNex.BRAVAFENFile.SetDeserializationRootTempFolder(sDeserializationRootTempFolder); }


        public BRAVAFENPckgFile() : base() { }
        public BRAVAFENPckgFile(string sFileRootPath)
            : base()
        {
            this._sFileRootPath = sFileRootPath;
        }
        public BRAVAFENPckgFile(string sFileRootPath, FileStream objStream)
        {
            this._sFileRootPath = sFileRootPath;
            this.SetFile(objStream);
        }
        public BRAVAFENPckgFile(string sFileRootPath, byte[] arrFileContent)
        {
            this._sFileRootPath = sFileRootPath;
            this.SetFile(arrFileContent, sFileRootPath);
        }

        /// <summary>
        /// Replaces the base file-info creation so that the info receives this file's root path.
        /// </summary>
        protected override void StartFileInfo()
        {
            base._objFileInfo = new BRAVAFENPckgFileInfo(this._sFileRootPath);
        }

        #region IDisposable Membres

        public override void Dispose()
        {
            base.Dispose();
            ((BRAVAFENPckgFileInfo)this._objFileInfo).Dispose();
            this._objFileInfo = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
