namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// An online author or library whose picture is fetched from ThumbnailUrl into Thumbnail.
    /// </summary>
    public interface IModelThumbnailAncestor
    {
        AModelOnlineThumbnail Thumbnail { get; }
        string ThumbnailUrl { get; }
    }
}
