namespace PELRIMEX.Common.Interface.Models.Metro
{
    /// <summary>
    /// An item of the start page: a catalogue product or typical, named by its author, library
    /// and number, with the thumbnail shared by all items of those numbers.
    /// </summary>
    public interface IMetroItem
    {
        string AuthorNumber { get; }
        string LibraryNumber { get; }
        string Number { get; }
        string Description { get; }
        string Author { get; }
        string Library { get; }
        string Tags { get; }
        ModelThumbnail Thumbnail { get; set; }
        bool IsThumbnailFilled();
    }
}
