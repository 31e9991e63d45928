namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// One file whose first level items hold items of the next levels as children, e.g.
    /// &lt;typicals&gt;&lt;group number&gt;&lt;typical number/&gt;&lt;/group&gt;&lt;/typicals&gt;. The first level is the unit
    /// saved and listed; deeper levels are found by their own tag and identifier.
    /// </summary>
    public class SingleMultiLevelXmlDB : SingleTreeLevelXmlDB
    {
        public SingleMultiLevelXmlDB(string sXmlPath, string sRootTag, XmlTagType[] arrLevels)
            : base(sXmlPath, sRootTag, arrLevels[0])
        {
        }
    }
}
