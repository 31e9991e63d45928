namespace PELRIMEX.IO.File.Data.Drawing.Operation
{
    /// <summary>
    /// Extrudes the shapes by Height along the normal of Plan.
    /// </summary>
    public class PELRIMEXExtrusion : IDSIOperation
    {
        public double Height { get; set; }
        public PELRIMEXPlan Plan { get; set; }
    }
}
