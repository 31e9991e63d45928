namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Offset Data element.
    /// </summary>
    public interface IEditableOffsetData : IOffsetData
    {
        /// <summary>
        /// The U value.
        /// </summary>
        new double U { get; set; }

        /// <summary>
        /// The V value.
        /// </summary>
        new double V { get; set; }

        /// <summary>
        /// The W value.
        /// </summary>
        new double W { get; set; }
    }
}
