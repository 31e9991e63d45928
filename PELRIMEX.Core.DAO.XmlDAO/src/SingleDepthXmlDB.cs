namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// One file of flat items: &lt;root&gt;&lt;item id…&gt;…&lt;/item&gt;…&lt;/root&gt;. Items do not nest, so this is the
    /// single tree level database with one level.
    /// </summary>
    public class SingleDepthXmlDB : SingleTreeLevelXmlDB
    {
        public SingleDepthXmlDB(string sXmlPath, string sRootTag, string sItemTag, string[] arrIdentifierAttributeTag)
            : base(sXmlPath, sRootTag, new XmlTagType(sItemTag, arrIdentifierAttributeTag))
        {
        }

        public SingleDepthXmlDB(string sXmlPath, string sRootTag, string sItemTag, string sIdentifierAttributeTag)
            : base(sXmlPath, sRootTag, new XmlTagType(sItemTag, sIdentifierAttributeTag))
        {
        }
    }
}
