/*
 * The read-only identifier, name and email of a user.
 */
namespace OblaDex.Core.Model
{
    public interface IUser
    {
        // Properties
        int ID { get; }

        string Name { get; }

        string Email { get; }
    }
}
