/*
 * Describes an XML element kind by its tag name plus the attribute names that identify an element
 * of that kind. Instances compare and hash by tag name alone, ignoring case.
 */
using System;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    public class XmlTagType
    {
        String _sTag;
        String[] _arrIdentifierAttributeTag;

        public XmlTagType(String sTag, String[] arrIdentifierAttributeTag)
        {
            _sTag = sTag;
            _arrIdentifierAttributeTag = arrIdentifierAttributeTag;
        }

        /// <summary>
        /// Wraps the single identifier attribute name in a one-element array, so both constructors
        /// produce the same shape.
        /// </summary>
        public XmlTagType(String sTag, String sIdentifierAttributeTag)
        {
            _sTag = sTag;
            _arrIdentifierAttributeTag = new string[] { sIdentifierAttributeTag };
        }

        /// <summary>
        /// Uses the same invariant, case-insensitive rule as Equals, so "Item" and "ITEM" hash
        /// alike; a null tag hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _sTag == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(_sTag);
        }

        /// <summary>
        /// Identifier attributes are ignored, so two instances with the same tag but different
        /// attributes are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return _sTag.Equals(((XmlTagType)obj)._sTag, StringComparison.InvariantCultureIgnoreCase);
        }

        public String TagName
        {
            get
            {
                return _sTag;
            }
        }

        public String[] IdentifierAttributeTagArray
        {
            get
            {
                return _arrIdentifierAttributeTag;
            }
        }
        
    }
}
