/*
 * Worked-time values for a group, broken down into user reports.
 */
namespace OblaDex.Core.Model
{
    public interface IGroupReport : IWorkedValue
    {
        IGroup Group { get; }

        IUserReport[] UserReports { get; }
    }
}
