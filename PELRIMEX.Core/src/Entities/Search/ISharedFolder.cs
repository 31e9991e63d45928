namespace PELRIMEX.Core.Entities.Search
{
    /// <summary>
    /// A folder of items and searches shared through a location; root folders have no parent.
    /// </summary>
    public interface ISharedFolder
    {
        string Number { get; }
        string Name { get; }
        ISharedFolder Parent { get; }
        ILOCATION Location { get; }
        bool IsVisible { get; set; }
    }
}
