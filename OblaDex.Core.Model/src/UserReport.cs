/*
 * Worked-time totals for one user.
 */
namespace OblaDex.Core.Model
{
    public class UserReport : AWorkedValue, IUserReport
    {
        // Properties
        public IUser User { get; set; }
    }
}
