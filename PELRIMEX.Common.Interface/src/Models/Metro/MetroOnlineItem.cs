using PELRIMEX.Common.Interface.MetroContentService;

namespace PELRIMEX.Common.Interface.Models.Metro
{
    /// <summary>
    /// A catalogue item known only from the content service (its library is not installed);
    /// equal to another item of the same author, library and number (ignoring case).
    /// </summary>
    public class MetroOnlineItem : IMetroItem
    {
        public MetroOnlineItem(MetroContentItem objContent)
        {
            Content = objContent;
        }

        public MetroContentItem Content { get; private set; }
        public string AuthorNumber { get { return Content.AuthorNumber; } }
        public string LibraryNumber { get { return Content.LibraryNumber; } }
        public string Number { get { return Content.Number; } }
        public string Description { get { return Content.Description; } }
        public string Author { get { return Content.AuthorName; } }
        public string Library { get { return Content.LibraryName; } }
        public string Tags { get { return string.Empty; } }  // the content service sends no tags
        public ModelThumbnail Thumbnail { get; set; }

        public bool IsThumbnailFilled()
        {
            return Thumbnail != null && Thumbnail.ImageData != null;
        }

        public override bool Equals(object obj)
        {
            var objOther = obj as IMetroItem;
            return objOther != null && new ItemNumber(this).Equals(new ItemNumber(objOther));
        }

        public override int GetHashCode()
        {
            return new ItemNumber(this).GetHashCode();
        }
    }
}
