namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Marks the classes of the PELRIMEX entity model.
    /// </summary>
    public interface IIDSEntity
    {
    }
}
