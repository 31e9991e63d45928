using System.Linq;
using System.Xml;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// One file whose first level items hold items of the next levels as children, e.g.
    /// &lt;typicals&gt;&lt;group number&gt;&lt;typical number/&gt;&lt;/group&gt;&lt;/typicals&gt;. The first level is the unit
    /// saved and listed; deeper levels are found by their own tag and identifier, and removing one
    /// rewrites the first level item that holds it.
    /// </summary>
    public class SingleMultiLevelXmlDB : SingleTreeLevelXmlDB
    {
        private XmlTagType _objFirstLevel;

        public SingleMultiLevelXmlDB(string sXmlPath, string sRootTag, XmlTagType[] arrLevels)
            : base(sXmlPath, sRootTag, arrLevels[0])
        {
            _objFirstLevel = arrLevels[0];
        }

        public override void RemoveNode(XmlTagType objTagType, string sIdentifier)
        {
            if (objTagType.Equals(_objFirstLevel))
            {
                base.RemoveNode(objTagType, sIdentifier);
                return;
            }

            foreach (XmlNode objItem in GetAllNodes())
            {
                XmlNode objFound = objItem.SelectNodes(".//" + objTagType.TagName).OfType<XmlNode>()
                    .FirstOrDefault(objNode => sIdentifier.Equals(GetIdentifier(objNode, objTagType.IdentifierAttributeTagArray), System.StringComparison.InvariantCultureIgnoreCase));
                if (objFound != null)
                {
                    objFound.ParentNode.RemoveChild(objFound);
                    SaveNode(objItem);
                }
            }
        }
    }
}
