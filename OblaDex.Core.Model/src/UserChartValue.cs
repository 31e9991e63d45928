/*
 * A chart point for a user and an activity type; MainID returns ActivityTypeID, not UserID.
 */
namespace OblaDex.Core.Model
{
    public class UserChartValue : AChartValue, IUserChartValue
    {
        // Members
        public int UserID { get; set; }

        public int ActivityTypeID { get; set; }

        public override int MainID
        {
            get { return ActivityTypeID; }
        }
    }
}
