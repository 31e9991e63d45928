/*
 * Vertical and horizontal repeat modes, each a RepeatType.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IRepeatData
    {
        RepeatType Vertical { get; }
        RepeatType Horizontal { get; }
    }
}
