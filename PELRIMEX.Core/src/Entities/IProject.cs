namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// A project file's content as the core sees it: its name, its main product and its items.
    /// </summary>
    public interface IProject
    {
        string Name { get; }
        string Description { get; }
        string MainPartNumber { get; }
        string MainPartNumberHandle { get; }
        string MainPartNumberLibrary { get; }
        string MainPartNumberAuthor { get; }
        IProjectItem[] GetItems();
    }
}
