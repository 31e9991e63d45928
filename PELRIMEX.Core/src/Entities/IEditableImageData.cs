using System;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the serialized encrypted element Image Data.
    /// </summary>
    public interface IEditableImageData : IImageData
    {
        /// <summary>
        /// The texture that owns the image data.
        /// </summary>
        new IEDITABLE_TEXTURE Texture { get; set; }

        /// <summary>
        /// The file size in bytes.
        /// </summary>
        new long FileSize { get; set; }

        /// <summary>
        /// The file date in UTC.
        /// </summary>
        new DateTime FileDateUTC { get; set; }

        /// <summary>
        /// The file name.
        /// </summary>
        new string FileName { get; set; }

        /// <summary>
        /// The scale of the image data.
        /// </summary>
        new IEditableScaleData Scale { get; set; }

        /// <summary>
        /// The rotation of the image data.
        /// </summary>
        new IEditableRotationData Rotation { get; set; }

        /// <summary>
        /// The offset of the image data.
        /// </summary>
        new IEditableOffsetData Offset { get; set; }

        /// <summary>
        /// The repeat of the image data.
        /// </summary>
        new IEditableRepeatData Repeat { get; set; }
    }
}
