/*
 * A read-only user identifier, email and name.
 */
namespace OblaDex.Core.Model
{
    public interface ISocialUser
    {
        // Properties
        int UserID { get; }
        string Email { get; }
        string Name { get; }
    }
}
