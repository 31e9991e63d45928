/*
 * File-backed content that owns one FileStream and serves its bytes, its stream and move or copy
 * operations. One constructor wraps an existing stream; the other writes bytes to a path under the
 * shared deserialization root and reopens that file read-only. That constructor confines every
 * write to the root by rebasing rooted folders and checking the resolved paths against the root's
 * prefix. Dispose closes the stream but leaves the file on disk.
 */
using System;
using System.IO;

namespace PelviNex
{
    /// <summary>
    /// Dispose when done!
    /// </summary>
    public class BRAVAFENFileStreamContent : OFCIFileContent
    {
        #region #### locals #### 
        private FileStream _objStream;
        #endregion #### locals ####


        public BRAVAFENFileStreamContent(string sFolder, string sFileName, byte[] arrBytes)
        {
            // An empty or null root falls back to the current directory.
            string sRootFolder = Path.GetFullPath(string.IsNullOrEmpty(BRAVAFENFile._sDeserializationRootTempFolder) ? "." : BRAVAFENFile._sDeserializationRootTempFolder);
            string sRelativeFolder = sFolder;
            if (Path.IsPathRooted(sRelativeFolder))
            {
                // Removes the drive or leading separator so the folder can be appended below the
                // root, e.g. "/data/in" becomes "data/in".
                sRelativeFolder = sRelativeFolder.Substring(Path.GetPathRoot(sRelativeFolder).Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
            string sFolderFullPath = Path.GetFullPath(Path.Combine(sRootFolder, sRelativeFolder));
            // The name must be a bare file name with no directory part, and the resolved folder
            // must not escape the root, for example through "..".
            if (string.IsNullOrEmpty(sFileName) || Path.GetFileName(sFileName) != sFileName || !IsInsideFolder(sRootFolder, sFolderFullPath))
            {
                throw new ArgumentException("File path is outside the deserialization folder.");
            }
            string sTempFolder = Directory.CreateDirectory(sFolderFullPath).FullName;
            string sFileTempPath =Path.Combine(sTempFolder, sFileName);
            // Checks again after combining the folder with the name, so the final file path also
            // stays under the root.
            if (!IsInsideFolder(sRootFolder, Path.GetFullPath(sFileTempPath)))
            {
                throw new ArgumentException("File path is outside the deserialization folder.");
            }
            // FileMode.Create truncates any existing file with the same name before the bytes are
            // written.
            FileStream objFile = new FileStream(sFileTempPath, FileMode.Create, FileAccess.Write);
            try
            {
                objFile.Write(arrBytes, 0, arrBytes.Length);
            }
            finally
            {
                objFile.Close();
            }
            // Reopens the written file for reading only; this stream becomes the content.
            _objStream = new FileStream(sFileTempPath, FileMode.OpenOrCreate, FileAccess.Read);
        }
        public BRAVAFENFileStreamContent(FileStream objStream)
        {
            _objStream = objStream;
        }

        /// <summary>
        /// Appends a separator to both paths before comparing, so root "/tmp" accepts "/tmp" and
        /// "/tmp/a" but rejects "/tmpx/a"; the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string sRootFolder, string sFullPath)
        {
            string sSeparator = Path.DirectorySeparatorChar.ToString();
            string sRootPrefix = sRootFolder.EndsWith(sSeparator) ? sRootFolder : sRootFolder + sSeparator;
            string sPath = sFullPath.EndsWith(sSeparator) ? sFullPath : sFullPath + sSeparator;
            return sPath.StartsWith(sRootPrefix, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// If destination file already exist then overwrite.
        /// </summary>
        /// <param name="sNewPath"></param>
        public void Move(string sNewPath)
        {
            // Moving to the current path does nothing; the paths are compared as plain strings.
            if (_objStream.Name == sNewPath)
            {
                return;
            }

            // The destination folder is created first and any existing file there is removed, so
            // the target always ends up holding exactly these bytes.
            Directory.CreateDirectory(Path.GetDirectoryName(sNewPath));
            if (File.Exists(sNewPath))
            {
                File.Delete(sNewPath);
            }

            //create file
            byte[] arrBytes = GetBytes();
            FileStream objFile = new FileStream(sNewPath, FileMode.OpenOrCreate, FileAccess.Write);
            try
            {
                objFile.Write(arrBytes, 0, arrBytes.Length);
            }
            finally
            {
                objFile.Close();
            }

            //close and delete current file
            if (File.Exists(_objStream.Name))
            {
                _objStream.Close();
                // The stream must be closed before the source file can be deleted.
                File.Delete(_objStream.Name);
            }

            // From here on the content points at the new path.
            _objStream = new FileStream(sNewPath, FileMode.OpenOrCreate, FileAccess.Read);
        }

        public void Copy(string sNewPath)
        {
            byte[] arrBytes = GetBytes();
            // FileMode.Create overwrites an existing file; the current stream and its path are
            // left unchanged.
            FileStream objFile = new FileStream(sNewPath, FileMode.Create, FileAccess.Write);
            try
            {
                objFile.Write(arrBytes, 0, arrBytes.Length);
            }
            finally
            {
                objFile.Close();
            }
        }

        public byte[] GetBytes()
        {
            // Read may return fewer bytes than asked, so the loop keeps reading until the buffer
            // is full or a read returns 0.
            byte[] arrBytes = new byte[_objStream.Length];
            _objStream.Position = 0;
            int iRead = 0;
            while (iRead < arrBytes.Length)
            {
                int iCount = _objStream.Read(arrBytes, iRead, arrBytes.Length - iRead);
                if (iCount == 0)
                {
                    break;
                }
                iRead += iCount;
            }
            // Rewinds afterwards so later users of GetStream start at the beginning.
            _objStream.Position = 0;
            return arrBytes;
        }


        #region #### OFCIFileContent ####

        public Stream GetStream()
        {
            return _objStream;
        }

        public void Dispose()
        {
            _objStream.Close();
            _objStream = null;
        }

        public bool IsFromSameSource(string sSourceToCheckFilePath)
        {
            return _objStream.Name == sSourceToCheckFilePath;
        }
        #endregion #### OFCIFileContent ####
    }
}
