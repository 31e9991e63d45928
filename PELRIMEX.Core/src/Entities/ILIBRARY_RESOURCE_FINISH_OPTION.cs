namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a library resource finish option element.
    /// </summary>
    public interface ILIBRARY_RESOURCE_FINISH_OPTION : ILIBRARY_RESOURCE_ITEM, IIDSEntity
    {
        /// <summary>
        /// The associated option.
        /// </summary>
        IOPTION Option { get; }
    }
}
