/*
 * A group report that also carries an array of tags.
 */
namespace OblaDex.Core.Model
{
    public interface IGroupTagReport : IGroupReport
    {
        // Properties
        ITag[] Tags { get; }
    }
}
