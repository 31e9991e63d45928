/*
 * A summary day for one group and an integer activity type.
 */
namespace OblaDex.Core.Model
{
    public interface IGroupSummaryDay : ISummaryDay
    {
        // Properties
        int GroupID { get; }

        int ActivityType { get; }
    }
}
