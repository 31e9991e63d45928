namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// A library a product comes from; two are equal when their numbers and authors are.
    /// </summary>
    public class PELRIMEXLibrary
    {
        public PELRIMEXLibrary(string sId, PELRIMEXAuthor objAuthor)
        {
            Id = sId;
            Author = objAuthor;
        }

        public string Id { get; private set; }
        public PELRIMEXAuthor Author { get; private set; }
        public string AuthorId { get { return Author.Id; } }

        /// <summary>
        /// Not in the file: filled from the installed libraries when the project is read.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Not in the file: set once the library is found in a local location.
        /// </summary>
        public bool Resolved { get; set; }

        public override bool Equals(object obj)
        {
            PELRIMEXLibrary objOther = obj as PELRIMEXLibrary;
            return objOther != null && string.Equals(Id, objOther.Id, System.StringComparison.InvariantCultureIgnoreCase)
                && string.Equals(AuthorId, objOther.AuthorId, System.StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (Id ?? "").ToLowerInvariant().GetHashCode() ^ (AuthorId ?? "").ToLowerInvariant().GetHashCode();
        }
    }
}
