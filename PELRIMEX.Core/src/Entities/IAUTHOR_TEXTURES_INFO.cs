using System;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the textures info of an author.
    /// </summary>
    public interface IAUTHOR_TEXTURES_INFO
    {
        /// <summary>
        /// The author to which the info belongs.
        /// </summary>
        IAUTHOR Author { get; }

        /// <summary>
        /// The metadata date in UTC.
        /// </summary>
        DateTime MetadataDateUTC { get; }

        /// <summary>
        /// The amount of textures for the author.
        /// </summary>
        int TexturesCount { get; }
    }
}
