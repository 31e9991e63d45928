namespace PELRIMEX.IO.File.Data
{
    public class PELRIMEXProjectGroup : PELRIMEXNamedItem
    {
        public PELRIMEXProjectGroup(string sName) : base(sName) { }
    }
}
