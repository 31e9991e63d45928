namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accesing the PELRIMEX Favorite entity elements
    /// </summary>
    public interface IIDSFavorite
    {
        /// <summary>
        /// Gets the group of the favorite (Read-Only).
        /// </summary>
        PELRIMEXFavoriteGroup Group { get; }

        /// <summary>
        /// Gets the name of the favorite (Read-Only).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the number identifier of the favorite (Read-Only).
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the object number identifier of the favorite (Read-Only).
        /// </summary>
        string ObjectNumber { get; }

        /// <summary>
        /// Copies the current favorite element with the new group.
        /// </summary>
        /// <param name="objNewGroup">The new group. Can't be null.</param>
        /// <returns>A new instance of the favorite element of unknown type but with the same identifier, name, and object identifier.</returns>
        IIDSFavorite Copy(PELRIMEXFavoriteGroup objNewGroup);
    }
}
