/*
 * Worked-time totals for a group, with one report for each user.
 */
namespace OblaDex.Core.Model
{
    public class GroupReport : AWorkedValue, IGroupReport
    {
        // Properties
        public IGroup Group { get; set; }

        public IUserReport[] UserReports { get; set; }
    }
}
