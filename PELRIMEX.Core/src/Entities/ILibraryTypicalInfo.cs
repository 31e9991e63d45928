namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// What a library typical file holds before it becomes a typical entity.
    /// </summary>
    public interface ILibraryTypicalInfo
    {
        string Name { get; }
        string Number { get; }
        string Description { get; }
        IThumbnail Thumbnail { get; }
        IProject Project { get; }
    }
}
