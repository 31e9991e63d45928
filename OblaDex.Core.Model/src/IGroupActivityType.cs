namespace OblaDex.Core.Model
{
    /// <summary>
    /// Activity type of a group.
    /// </summary>
    public interface IGroupActivityType : IGeneralActivityType
    {
    }
}
