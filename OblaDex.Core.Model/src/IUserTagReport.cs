/*
 * User worked report that additionally carries an array of tags.
 */
namespace OblaDex.Core.Model
{
    public interface IUserTagReport : IUserReport, IWorkedValue
    {
        ITag[] Tags { get; }
    }
}
