using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Interface for accessing Texture elements stored within the location.
    /// </summary>
    public interface ITextureDAO : IIDSLocationAwareDAO
    {
        /// <summary>
        /// Gets a texture for the specified author.
        /// This function is used in order to reconstruct the basic texture information from information saved within the database.
        /// If the texture is not found within the database a null reference is returned instead.
        /// </summary>
        /// <param name="objAuthor">Author that contains the texture</param>
        /// <param name="sTextureNumber">The texture number</param>
        /// <returns>The texture for the specified author and texture number. Null reference if the texture is not found.</returns>
        IEDITABLE_TEXTURE GetTexture(IAUTHOR objAuthor, string sTextureNumber);

        /// <summary>
        /// Loads the complete list of textures for the specified author.
        /// </summary>
        /// <param name="lstAllTextures">List of textures that will hold the values.</param>
        /// <param name="objAuthor">Author that contains the textures.</param>
        void LoadAllTextureList(ICollection<IEDITABLE_TEXTURE> lstAllTextures, IAUTHOR objAuthor);

        /// <summary>
        /// Updates the image files information for the indicated Author.
        /// </summary>
        /// <param name="objAuthor">Author that contains the textures.</param>
        void UpdateImageFilesInfo(IAUTHOR objAuthor);

        /// <summary>
        /// Gets the textures info object for the specified author.
        /// If missing, a empty info object with the current UTC date is created.
        /// </summary>
        /// <param name="objAuthor">Author that contains the textures.</param>
        /// <returns>The textures info object for the indicated author</returns>
        IAUTHOR_TEXTURES_INFO GetTexturesInfo(IAUTHOR objAuthor);

        /// <summary>
        /// Updates the textures information info for the indicated Author.
        /// The info object is basically counts the amount of textures and updated the UTC metadata date value.
        /// </summary>
        /// <param name="objAuthor">Author that contains the textures.</param>
        /// <returns>The textures info object for the indicated author</returns>
        IAUTHOR_TEXTURES_INFO UpdateTexturesInfo(IAUTHOR objAuthor);

        /// <summary>
        /// Gets the total count of textures.
        /// </summary>
        /// <param name="objAuthor">Author that contains the textures.</param>
        /// <returns>The total count of textures for the indicated author</returns>
        int GetTotalTextureCount(IAUTHOR objAuthor);
    }
}
