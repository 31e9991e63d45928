/*
 * A read-only link between one activity and one tag by their integer identifiers.
 */
namespace OblaDex.Core.Model
{
    public interface IActivityTag
    {
        int ActivityID { get; }

        int TagID { get; }
    }
}
