namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing a finihsed position element.
    /// </summary>
    public interface IFinishedPosition
    {
        /// <summary>
        /// Gets the library of the finished position (Read-Only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the group of the finished position (Read-Only).
        /// </summary>
        IOPTION_GROUP Group { get; }
        
        /// <summary>
        /// Gets the selected option of the finished position (Read-Only).
        /// </summary>
        ISelectedOption StartSelection { get; }
    }
}
