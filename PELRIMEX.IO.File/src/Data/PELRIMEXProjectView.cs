namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// A level of the project, at its elevation; Project is the project it was added to.
    /// </summary>
    public class PELRIMEXProjectView : PELRIMEXNamedItem
    {
        public PELRIMEXProjectView(string sName) : base(sName) { }

        public double Elevation { get; set; }

        /// <summary>
        /// Shown and edited with the levels (not kept in the file).
        /// </summary>
        public int Type { get; set; }
        public string Floors { get; set; }
        public PELRIMEXProject Project { get; set; }

        public static PELRIMEXProjectView Clone(PELRIMEXProjectView objView)
        {
            return (PELRIMEXProjectView)objView.MemberwiseClone();
        }
    }
}
