namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Offset Data element.
    /// </summary>
    public interface IOffsetData
    {
        /// <summary>
        /// The U value.
        /// </summary>
        double U { get; }

        /// <summary>
        /// The V value.
        /// </summary>
        double V { get; }

        /// <summary>
        /// The W value.
        /// </summary>
        double W { get; }
    }
}
