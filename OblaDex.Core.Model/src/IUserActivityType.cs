namespace OblaDex.Core.Model
{
    /// <summary>
    /// Activity type of a user.
    /// </summary>
    public interface IUserActivityType : IGeneralActivityType
    {
    }
}
