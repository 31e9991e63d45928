namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// A set of local typicals sent to the content controller's inbox folder.
    /// </summary>
    public abstract class ATypicalInboxPackage
    {
        protected ATypicalInboxPackage(string sNumber, string sPath, string sComputer, string sAuthor)
        {
            Number = sNumber;
            Path = sPath;
            Computer = sComputer;
            Author = sAuthor;
        }

        public string Number { get; private set; }
        public string Path { get; private set; }
        public string Computer { get; private set; }
        public string Author { get; private set; }
    }
}
