/*
 * Downloads a library package from the products service for the local version and writes each file
 * under the destination folder, reporting whole-number percentages. It then records the author and
 * library, with the package's version, in the location's authors.xml. Existing author and library
 * entries are looked up by number and updated, and new elements are created only when none is
 * found.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;
using PELRIMEX.Core.DAO.XmlDAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// Fetches a library's package from the products service and writes its files into the
    /// library's folder of the location, reporting the share written; the library and its author
    /// join the location's authors.xml, which the DAO lists them from, at the package's version.
    /// </summary>
    public class LibraryDownloader : ILibraryDownloader
    {
        private readonly string _sLocalVersion;

        public event Action<int> ProgressChanged;

        public LibraryDownloader(string sLocalVersion)
        {
            _sLocalVersion = sLocalVersion;
        }

        public bool DownloadLibraryMetadata(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber, string sDestinationPath)
        {
            BRAVAFENPckg objPackage = ServiceWeb.GetLibraryPackage(sAuthorNumber, sLibraryNumber, _sLocalVersion);
            // A missing package or file list returns false before anything is written or recorded.
            if (objPackage == null || objPackage.Files == null)
                return false;
            for (int i = 0; i < objPackage.Files.Length; i++)
            {
                string sPath = Path.Combine(sDestinationPath, objPackage.Files[i].RelativePath);
                // A relative path may include subfolders, so each file's own directory is created
                // first.
                Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                File.WriteAllBytes(sPath, objPackage.Files[i].Content);
                // The handler is copied so it cannot turn null between the check and the call;
                // progress is (i+1)*100/count in integer math, so 3 files report 33, 66, 100.
                var evProgress = ProgressChanged;
                if (evProgress != null)
                    evProgress((i + 1) * 100 / objPackage.Files.Length);
            }
            var objAuthorsDB = new SingleDepthXmlDB(Path.Combine(objLocation.Path, "authors.xml"), "authors", "author", "nb");
            // An author not yet in the file gets a new element.
            XmlNode objAuthor = objAuthorsDB.GetNode(sAuthorNumber) ?? AXmlDB.CreateNewEmptyElement("author");
            AXmlDB.SetStringAttribute(objAuthor, "nb", sAuthorNumber);
            AXmlDB.SetStringAttribute(objAuthor, "nm", ServiceWeb.GetAuthorByNumber(sAuthorNumber).Name);
            // Library numbers match ignoring case; a child with no nb attribute yields null and
            // never matches.
            XmlNode objLibrary = objAuthor.ChildNodes.OfType<XmlNode>().FirstOrDefault(o => sLibraryNumber.Equals(AXmlDB.GetOptionalStringAttribute(o, "nb", null), StringComparison.InvariantCultureIgnoreCase))
                ?? AXmlDB.CreateNewEmptyElement("library", objAuthor);
            AXmlDB.SetStringAttribute(objLibrary, "nb", sLibraryNumber);
            AXmlDB.SetStringAttribute(objLibrary, "nm", ServiceWeb.GetLibraryByNumber(sAuthorNumber, sLibraryNumber).Name);
            AXmlDB.SetStringAttribute(objLibrary, "ver", objPackage.Header.Version);
            objAuthorsDB.SaveNode(objAuthor);
            objAuthorsDB.Commit();
            return true;
        }
    }
}
