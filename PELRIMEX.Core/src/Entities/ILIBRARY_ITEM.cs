using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing the basic information of a Library Item.
    /// </summary>
    public interface ILIBRARY_ITEM: 
        R_RALMETEC2013_0002, 
        R_RALMETEC2013_0003, 
        R_RALMETEC2013_0004,
        R_RALMETEC2013_0005,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0027,
        R_RALMETEC2013_0028,
        R_RALMETEC2013_0029,
        R_RALMETEC2013_0030
    {      
        /// <summary>
        /// Gets the string identifier of the library item.
        /// The identifier is a text representation of the item, it is usually similar to a full business identifier or part number.
        /// For example when the class is Product the identifier is the AuthorNumber-LibraryNumber-PartNumber.
        /// For example when the class is Typical the identifier is the Name with the stacks and bezels numbers.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets the text representation of the class name.
        /// </summary>
        string EntityType { get; }

        /// <summary>
        /// The library the item belongs to (Read-Only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the description of the library item.
        /// </summary>
        string Description { get; }
    }
}
