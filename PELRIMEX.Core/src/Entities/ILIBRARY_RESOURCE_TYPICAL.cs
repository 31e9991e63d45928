namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the library resource typical element.
    /// </summary>
    public interface ILIBRARY_RESOURCE_TYPICAL : ILIBRARY_RESOURCE_ITEM, IIDSEntity
    {
        /// <summary>
        /// The associated typical.
        /// </summary>
        ITypical Typical { get; }
    }
}
