/*
 * Has the same five members as ILibraryTypicalInfo, though neither interface extends the other.
 */
namespace PELRIMEX.Core.Entities
{
    public interface ITypical
    {
        string Number { get; }
        string Name { get; }
        string Description { get; }
        IThumbnail Thumbnail { get; }
        IProject Project { get; }
    }
}
