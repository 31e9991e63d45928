/*
 * A summary day tied to a user and an integer activity type. The copy constructor takes the six
 * shared figures from an editable summary.
 */
namespace OblaDex.Core.Model
{
    public class UserSummaryDay : ASummaryDay, IUserSummaryDay
    {
        // Constructors
        public UserSummaryDay()
        {
        }

        public UserSummaryDay(IEditableSummaryDay objSummaryDay)
            : base(objSummaryDay)
        {
            
        }

        // Properties
        public int UserID { get; set; }

        public int ActivityType { get; set; }
    }
}
