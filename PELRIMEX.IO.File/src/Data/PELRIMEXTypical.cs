namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// A typical placed in the project, by its id in the project and its number in its library.
    /// </summary>
    public class PELRIMEXTypical
    {
        public PELRIMEXTypical(string sTypicalID, string sName, string sNameGroup, string sNumber, string sAuthor, string sLibrary)
        {
            TypicalID = sTypicalID;
            Name = sName;
            NameGroup = sNameGroup;
            Number = sNumber;
            Author = sAuthor;
            Library = sLibrary;
        }

        public string TypicalID { get; private set; }
        public string Name { get; set; }
        public string NameGroup { get; set; }
        public string Number { get; private set; }
        public string Author { get; private set; }
        public string Library { get; private set; }

        public override string ToString() { return Name; }
    }
}
