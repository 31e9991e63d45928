namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Repeat Data element.
    /// </summary>
    public interface IEditableRepeatData : IRepeatData
    {
        /// <summary>
        /// The vertical repeat.
        /// </summary>
        new RepeatType Vertical { get; set; }

        /// <summary>
        /// The horizontal repeat.
        /// </summary>
        new RepeatType Horizontal { get; set; }
    }
}
