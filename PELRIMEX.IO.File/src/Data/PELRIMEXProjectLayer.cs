namespace PELRIMEX.IO.File.Data
{
    public class PELRIMEXProjectLayer : PELRIMEXNamedItem
    {
        public const bool DefaultVisible = true;
        public const bool DefaultFrozen = false;
        public const bool DefaultLocked = false;

        public PELRIMEXProjectLayer(string sName) : base(sName)
        {
            Visible = DefaultVisible;
            Frozen = DefaultFrozen;
            Locked = DefaultLocked;
        }

        public bool Visible { get; set; }
        public bool Frozen { get; set; }
        public bool Locked { get; set; }
        public PELRIMEXLineStyle LineStyle { get; set; }
    }
}
