using System;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the serialized encrypted element Image Data.
    /// </summary>
    public interface IImageData
    {
        /// <summary>
        /// The texture that owns the image data.
        /// </summary>
        ITEXTURE Texture { get; }
        
        /// <summary>
        /// The file size in bytes.
        /// </summary>
        long FileSize { get; }

        /// <summary>
        /// The file date in UTC.
        /// </summary>
        DateTime FileDateUTC { get; }

        /// <summary>
        /// The file name.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The scale of the image data.
        /// </summary>
        IScaleData Scale { get; }

        /// <summary>
        /// The rotation of the image data.
        /// </summary>
        IRotationData Rotation { get;  }

        /// <summary>
        /// The offset of the image data.
        /// </summary>
        IOffsetData Offset { get;  }

        /// <summary>
        /// The repeat of the image data.
        /// </summary>
        IRepeatData Repeat { get; }
    }
}
