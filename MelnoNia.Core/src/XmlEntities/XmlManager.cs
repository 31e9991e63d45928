/*
 * Holds the process-wide XML manager that entities and lists use. Initialize installs either a new
 * XmlManager or a supplied one, and Current returns it, which is null until then. The default
 * instance reports this class's namespace as the XML namespace. It reports that namespace minus
 * its last segment as the main node name.
 */
using System;
using System.Collections.Generic;
using JaldeFen.Basics.Entities;
using JaldeFen.Utilities.FieldOption;

namespace MelnoNia.Core.XmlEntities
{
    class XmlManager : OFCXMLManager
    {
        private static readonly string CONST_S_XML_NAMESPACE = typeof(XmlManager).Namespace;
        /// <summary>
        /// For "MelnoNia.Core.XmlEntities" this gives "MelnoNia.Core", because it cuts from the
        /// last dot onward.
        /// </summary>
        private static readonly string CONST_S_XML_MAIN_NODE = CONST_S_XML_NAMESPACE.Remove(CONST_S_XML_NAMESPACE.LastIndexOf("."));
        private static OFCXMLManager _objXmlManagerInstance;

        public static void Initialize()
        {
            _objXmlManagerInstance = new XmlManager();
        }

        public static void Initialize(OFCXMLManager objXmlManager)
        {
            _objXmlManagerInstance = objXmlManager;
        }

        public static OFCXMLManager Current
        {
            get { return _objXmlManagerInstance; }
        }

        private XmlManager()
        { }

        public override string GetXMLNamespace()
        {
            return CONST_S_XML_NAMESPACE;
        }

        public override string GetXMLMainNodeName()
        {
            return CONST_S_XML_MAIN_NODE;
        }
    }
}
