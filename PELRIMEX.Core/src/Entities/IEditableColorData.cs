namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Color Data element.
    /// </summary>
    public interface IEditableColorData : IColorData
    {
        /// <summary>
        /// Gets the color red value.
        /// </summary>
        new int Red { get; set; }

        /// <summary>
        /// Gets the color green value.
        /// </summary>
        new int Green { get; set; }

        /// <summary>
        /// Gets the color blue value.
        /// </summary>
        new int Blue { get; set; }
    }
}
