using System;
using System.IO;

namespace PelviNex
{
    /// <summary>
    /// Content owned by an BRAVAFENFile. Disposing it closes the stream, and for temp content it
    /// also deletes the file.
    /// </summary>
    public interface OFCIFileContent : IDisposable
    {
        /// <summary>
        /// If destination file already exist then overwrite.
        /// </summary>
        /// <param name="sNewPath"></param>
        void Copy(string sNewPath);
        /// <summary>
        /// If destination file already exist then overwrite.
        /// </summary>
        /// <param name="sNewPath"></param>
        void Move(string sNewPath);


        /// <summary>
        /// Reads the whole content and rewinds the stream to 0.
        /// </summary>
        byte[] GetBytes();


        /// <summary>
        /// Dispose when done!
        /// </summary>
        /// <returns></returns>
        Stream GetStream();
        
        /// <summary>
        /// Compare file full paths for:
        /// * BRAVAFENFileStreamContent
        /// * BRAVAFENTemporaryFileStreamContent
        /// 
        /// could be OK to compare file bytes anyway
        /// </summary>
        /// <param name="sSourceToCheckFilePath">File full path</param>
        /// <returns></returns>
        bool IsFromSameSource(string sSourceToCheckFilePath);
    }
}
