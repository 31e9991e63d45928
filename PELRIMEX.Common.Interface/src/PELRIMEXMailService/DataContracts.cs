/*
 * Empty XML-serialized mail shapes; a template serializes as a kind of mail.
 */
using System.Xml.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXMailService
{
    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFEN_MAIL
    {
    }

    [XmlType(Namespace = "http://webservices.catalogportal.example/")]
    public class BRAVAFEN_MAIL_TEMPLATE : BRAVAFEN_MAIL
    {
    }
}
