namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// The placements of one product (same part number, library, author and finish) in a project.
    /// </summary>
    public class PELRIMEXProductGroup
    {
        public PELRIMEXProductGroup(PELRIMEXProduct[] arrProducts)
        {
            Products = arrProducts;
        }

        public PELRIMEXProduct[] Products { get; private set; }
        public PELRIMEXProduct Product { get { return Products[0]; } }
        public int Count { get { return Products.Length; } }
    }
}
