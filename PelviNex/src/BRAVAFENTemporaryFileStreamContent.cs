/*
 * Content backed by a temp file under a random name in the system temp folder, built from a byte
 * array. Move, Copy and GetBytes work like the FileStream-backed content, but Dispose also deletes
 * the file the stream currently points to, which after a Move is the moved file.
 */
using System;
using System.IO;

namespace PelviNex
{
    /// <summary>
    /// Dispose when done!
    /// </summary>
    public class BRAVAFENTemporaryFileStreamContent : OFCIFileContent
    {
        #region #### locals #### 
        private FileStream _objStream;
        #endregion #### locals ####


        public BRAVAFENTemporaryFileStreamContent(byte[] arrBytes)
        {
            // A GUID with the hyphens removed gives a 32-character hex name with no extension.
            string sFileTempPath =Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString().Replace("-", string.Empty));
            FileStream objTempFile = new FileStream(sFileTempPath, FileMode.OpenOrCreate, FileAccess.Write);
            try
            {
                objTempFile.Write(arrBytes, 0, arrBytes.Length);
            }
            finally
            {
                objTempFile.Close();
            }
            // Reopens the written file read-only; this stream becomes the content.
            _objStream = new FileStream(sFileTempPath, FileMode.OpenOrCreate, FileAccess.Read);
        }


        /// <summary>
        /// If destination file already exist then overwrite.
        /// </summary>
        /// <param name="sNewPath"></param>
        public void Move(string sNewPath)
        {
            // Same path means nothing to move; the paths are compared as plain strings.
            if (_objStream.Name == sNewPath)
            {
                return;
            }

            // Creates the destination folder and removes any existing file there before writing.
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
                // Deleting the old file only works once the stream has been closed.
                File.Delete(_objStream.Name);
            }

            // After the move, Dispose deletes this new file rather than the old temp one.
            _objStream = new FileStream(sNewPath, FileMode.OpenOrCreate, FileAccess.Read);
        }

        public void Copy(string sNewPath)
        {
            byte[] arrBytes = GetBytes();
            // FileMode.Create truncates an existing destination; the current stream stays
            // unchanged.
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
            // Keeps reading until the buffer is full or a read returns 0, then rewinds to position
            // 0.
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
            // The path is read before closing, because the stream is set to null after deletion.
            string sFilePath = _objStream.Name;
            _objStream.Close();
            if (File.Exists(sFilePath))
            {
                // Deletes the backing file, so the bytes are gone once the content is disposed.
                File.Delete(sFilePath);
            }
            _objStream = null;
        }

        public bool IsFromSameSource(string sSourceToCheckFilePath)
        {
            return _objStream.Name == sSourceToCheckFilePath;
        }
        #endregion #### OFCIFileContent ####
    }
}
