namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Color Data element.
    /// </summary>
    public interface IColorData
    {
        /// <summary>
        /// Gets the color red value.
        /// </summary>
        int Red { get; }

        /// <summary>
        /// Gets the color green value.
        /// </summary>
        int Green { get; }

        /// <summary>
        /// Gets the color blue value.
        /// </summary>
        int Blue { get; }
    }
}
