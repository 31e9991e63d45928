namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// A project's layer, phase, group or view: known by its name, with a description.
    /// </summary>
    public abstract class PELRIMEXNamedItem
    {
        protected PELRIMEXNamedItem(string sName)
        {
            Name = sName;
        }

        public string Name { get; set; }
        public string Description { get; set; }

        public override string ToString() { return Name; }
    }
}
