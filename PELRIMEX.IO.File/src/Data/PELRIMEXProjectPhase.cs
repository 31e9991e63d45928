namespace PELRIMEX.IO.File.Data
{
    public class PELRIMEXProjectPhase : PELRIMEXNamedItem
    {
        public PELRIMEXProjectPhase(string sName) : base(sName) { }
    }
}
