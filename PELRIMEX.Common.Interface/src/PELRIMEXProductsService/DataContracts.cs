using System.Xml.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXProductsService
{
    // Wire shapes of the products service. An update package travels as its header (the version
    // it brings) and its files, each a path relative to the product folder and the bytes.

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFENPckgHeader
    {
        public string Version { get; set; }
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFENFile
    {
        public string RelativePath { get; set; }
        public byte[] Content { get; set; }
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFENPckg
    {
        public BRAVAFENPckgHeader Header { get; set; }
        public BRAVAFENFile[] Files { get; set; }
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class GSAItem
    {
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFEN_PRODUCT
    {
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFEN_PRODUCT_CHANGE_LOG
    {
        public string Version { get; set; }
        public string ChangeLog { get; set; }
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFENUserProductUpdateEligibilityResult
    {
    }
}
