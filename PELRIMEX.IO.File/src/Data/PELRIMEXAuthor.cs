namespace PELRIMEX.IO.File.Data
{
    public class PELRIMEXAuthor
    {
        public PELRIMEXAuthor(string sId)
        {
            Id = sId;
        }

        public string Id { get; private set; }

        /// <summary>
        /// Not in the file: filled from the installed libraries when the project is read.
        /// </summary>
        public string Name { get; set; }
    }
}
