/*
 * Wraps an online library for the online search results, forwarding its author, name and thumbnail
 * URL, so results share the library's install state.
 */
namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// An online library found by the online search.
    /// </summary>
    public class ModelOnlineLibrarySearchResult : AModelAncestor
    {
        public ModelOnlineLibrarySearchResult(ModelOnlineLibrary objLibrary)
        {
            Library = objLibrary;
        }

        public ModelOnlineLibrary Library { get; private set; }
        public ModelOnlineAuthor Author { get { return Library.Author; } }
        public string Name { get { return Library.Name; } }
        public string ThumbnailUrl { get { return Library.ThumbnailUrl; } }
    }
}
