using System;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the encryted serialized element Product Graphic.
    /// </summary>
    public interface IEDITABLE_PRODUCT_GRAPHIC : IPRODUCT_GRAPHIC, IIDSEntity
    {
        /// <summary>
        /// Updates the info of the file with the values of the indicated file name.
        /// </summary>
        /// <param name="sFileName">The file name.</param>
        void UpdateFileInfo(string sFileName);

        /// <summary>
        /// Updates the file info with the specified file information object.
        /// </summary>
        /// <param name="objInfo">The file information object.</param>
        void UpdateFileInfo(System.IO.FileInfo objInfo);

        /// <summary>
        /// Updates the file info with the specified file size and file date in UTC time.
        /// </summary>
        /// <param name="iFilesize">The size of the file in bytes.</param>
        /// <param name="dtLastWriteTime">The last write time of the file in UTC.</param>
        void UpdateFileInfo(long iFilesize, DateTime dtLastWriteTime);
    }
}
