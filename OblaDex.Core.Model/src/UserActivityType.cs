/*
 * A user's activity type, with nothing beyond AGeneralActivityType.
 */
namespace OblaDex.Core.Model
{
    public class UserActivityType : AGeneralActivityType
    {
        // Constructors
        public UserActivityType()
        {
        }
    }
}
