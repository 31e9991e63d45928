/*
 * Preferences exposing only a group ID, read-only to consumers.
 */
namespace OblaDex.Core.Model
{
    public interface IUserPreferences
    {
        int GroupID { get; }
    }
}
