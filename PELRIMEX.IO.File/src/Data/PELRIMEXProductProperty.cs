namespace PELRIMEX.IO.File.Data
{
    public class PELRIMEXProductProperty
    {
        public PELRIMEXProductProperty(string sName)
        {
            Name = sName;
        }

        public string Name { get; private set; }
        public string Value { get; set; }

        public override string ToString() { return Name; }
    }
}
