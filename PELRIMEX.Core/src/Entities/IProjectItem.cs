/*
 * What IProject.GetItems returns: author, library and product part numbers.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IProjectItem
    {
        string AuthorNumber { get; }
        string LibraryNumber { get; }
        string ProductPartNumber { get; }
    }
}
