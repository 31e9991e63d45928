/*
 * Worked time and activity totals attributed to a single user.
 */
namespace OblaDex.Core.Model
{
    public interface IUserReport : IWorkedValue
    {
        IUser User{ get; }
    }
}
