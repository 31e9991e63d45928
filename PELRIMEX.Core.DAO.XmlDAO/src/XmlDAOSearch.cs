/*
 * Builds, synchronises and searches plain-text search indexes of library products and typicals.
 * CheckIndex rebuilds a library's shared index in the location's library folder when it is
 * missing, guarding the rebuild with a .lck file. It then copies that index into a per-machine
 * cache folder whenever the two files' write times differ at the level of seconds. Every search
 * reads only those cached copies: it picks index files by location, author or library, reads
 * five-line records, scores each against the term, and turns hits into product or typical search
 * results. MatchDetails and MatchTags score a single item by regenerating its record in memory
 * instead of reading a file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using System.IO;
using PELRIMEX.Core.Services;
using System.Text.RegularExpressions;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Holds two copies of each library index. The location copy is named library.idx inside the
    /// library's common folder, and it is written, locked and cleared here. The cached copy is
    /// &lt;cache root&gt;\&lt;author number&gt;\&lt;library number&gt;.idx, and every search opens
    /// it. When searching many files, the author and library numbers are recovered from that cached
    /// path.
    /// </summary>
    public class XmlDAOSearch : AXMLLocationAwareDAO, ISearchDAO, IIDSLocationAwareDAO, R_RALMETEC2013_0006, R_RALMETEC2013_0009, R_RALMETEC2013_0012
    {
        /*
         * The index is stored in the following format:
         * <product part number>
         * <graphics info>
         * <author, library and classifications>
         * <description>
         * <tags and parameters>
         *
         */

        const char CONST_C_INDEX_INFO_SEPARATOR = '|';

        /// <summary>
        /// File name, without extension, of the location copy; the cached copy is named after the
        /// library number instead.
        /// </summary>
        const string CONST_S_INNER_INDEX_FILENAME = "library";
        const string CONST_S_INDEX_EXTENSION = "idx";
        /// <summary>
        /// A lock file shares the location index's path but uses this extension. Comparing its
        /// write time with the index's write time tells whether a rebuild is running.
        /// </summary>
        const string CONST_S_INDEX_LOCK_EXTENSION = "lck";

        /// <summary>
        /// Written in place of any line break inside indexed text, so a value never spans two index
        /// lines. RetrieveString turns it back into \r\n when reading.
        /// </summary>
        const string CONST_S_INDEX_STRING_NEW_LINE_REPLACEMENT = "$#_$";

        /// <summary>
        /// Graphic slots take the form KEY=filename$size, e.g. DWG2D=part.dwg$2048; GetGraphicsInfo
        /// splits first on '=' and then on '$'.
        /// </summary>
        const char CONST_C_INDEX_KEY_VALUE_SEPARATOR = '=';
        const char CONST_C_INDEX_GRAPHIC_INFO_DETAILS_SEPARATOR = '$';

        /// <summary>
        /// Keys of the four graphic slots. BuildGraphicsInfoIndexLine writes them in DWG2D, DWG3D,
        /// RFA, RVT order, and GetGraphicsInfo looks them up ignoring case.
        /// </summary>
        const string CONST_S_INDEX_DWG2D_INFO = "DWG2D";
        const string CONST_S_INDEX_DWG3D_INFO = "DWG3D";
        const string CONST_S_INDEX_RFA_INFO = "RFA";
        const string CONST_S_INDEX_RVT_INFO = "RVT";

        /// <summary>
        /// Written as the whole second line of a typical's record. The search loops test for exact
        /// equality with it to tell typicals from products, since a product's second line always
        /// contains four '|' characters.
        /// </summary>
        const string CONST_S_TYPICALS_TYPE_IDENTIFIER = "TYPICAL";

        /// <summary>
        /// Absolute folder of this location's cached index copies, created by the constructor;
        /// searches across all authors scan it recursively.
        /// </summary>
        string _sCachedIndexRootPath;

        /// <summary>
        /// Relative to the common application data folder; the location number is added below it.
        /// </summary>
        const string CONST_S_INDEX_CACHE_FOLDER = "JaldeFen\\Common\\LibIndexes";

        /// <summary>
        /// Resolves authors and libraries from cached paths and loads products, tags and families
        /// for indexing. Its GetProduct method is also handed to each hollow search-result product.
        /// </summary>
        private ILibraryDAO _objLibraryDAO;
        /// <summary>
        /// Loads typicals when building an index and resolves typical hits by their number.
        /// </summary>
        private ILibraryTypicalDAO _objLibraryTypicalDAO;

        public XmlDAOSearch(ILOCATION objLocation, ILibraryDAO objLibraryDAO, ILibraryTypicalDAO objLibraryTypicalDAO)
            : base(objLocation)
        {
            // The cache root is per location number, so indexes from different locations never
            // mix, e.g. <CommonAppData>\JaldeFen\Common\LibIndexes\<location number>.
            String sRootDataDir = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Directory.CreateDirectory creates any missing folders and returns the existing
            // folder otherwise, so constructing the DAO also guarantees the cache root exists.
            _sCachedIndexRootPath = Directory.CreateDirectory(Path.Combine(Path.Combine(sRootDataDir, CONST_S_INDEX_CACHE_FOLDER), objLocation.Number)).FullName;

            _objLibraryDAO = objLibraryDAO;
            _objLibraryTypicalDAO = objLibraryTypicalDAO;
        }

        /// <summary>
        /// Returns one author's cache folder, creating it if needed, so author searches can
        /// enumerate it even before any index has been copied there.
        /// </summary>
        string GetCachedIndexDirectory(string sAuthorNumber)
        {
            return Directory.CreateDirectory(Path.Combine(_sCachedIndexRootPath, sAuthorNumber)).FullName;
        }

        string GetCachedIndexFile(ILIBRARY objLibrary)
        {
            return GetCachedIndexFile(objLibrary.Author.Number, objLibrary.Number);
        }

        /// <summary>
        /// Builds &lt;cache root&gt;\&lt;author number&gt;\&lt;library number&gt;.idx. Only the
        /// author folder is created, never the file itself.
        /// </summary>
        string GetCachedIndexFile(string sAuthorNumber, string sLibraryNumber)
        {
            return Path.Combine(GetCachedIndexDirectory(sAuthorNumber), sLibraryNumber + "." + CONST_S_INDEX_EXTENSION);
        }

        string GetLocationIndexDirectory(ILIBRARY objLibrary)
        {
            return GetLocationIndexDirectory(objLibrary.Author.Number, objLibrary.Number);
        }

        /// <summary>
        /// The folder comes from ServiceManager for this DAO's location and is created if absent,
        /// so the index path always points into an existing folder.
        /// </summary>
        string GetLocationIndexDirectory(string sAuthorNumber, string sLibraryNumber)
        {
            return Directory.CreateDirectory(ServiceManager.GetCurrentLocationLibraryCommonPath(_objLocation, sAuthorNumber, sLibraryNumber)).FullName;
        }

        /// <summary>
        /// Both overloads give the same path, library.idx in the library's location folder, for the
        /// same author and library numbers.
        /// </summary>
        public string GetLocationIndexFile(ILIBRARY objLibrary)
        {
            return Path.Combine(GetLocationIndexDirectory(objLibrary), CONST_S_INNER_INDEX_FILENAME + "." + CONST_S_INDEX_EXTENSION);
        }

        public string GetLocationIndexFile(string sAuthorNumber, string sLibraryNumber)
        {
            return Path.Combine(GetLocationIndexDirectory(sAuthorNumber, sLibraryNumber), CONST_S_INNER_INDEX_FILENAME + "." + CONST_S_INDEX_EXTENSION);
        }

        /// <summary>
        /// Produces one product record as five lines in the layout described at the top of the
        /// class, with no line break after the last line; DoRebuildWholeIndex adds that break with
        /// AppendLine. Text fields pass through FormatString so embedded line breaks cannot shift
        /// the five-line framing that DoSearchStream relies on.
        /// </summary>
        string GenerateIndexLines(IPRODUCT objProduct, IList<IEDITABLE_PRODUCT_TAG> lstTags, IEnumerable<KeyValuePair<string, string>> lstParams)
        {
            ILIBRARY objLibrary = objProduct.Library;
            IAUTHOR objAuthor = objLibrary.Author;

            StringBuilder sb = new StringBuilder();

            // The part number is written without FormatString; search hits use this line as the
            // product's part number.
            sb.Append(objProduct.PartNumber);
            sb.AppendLine();
            sb.Append(BuildGraphicsInfoIndexLine(objProduct));
            sb.AppendLine();
            sb.Append(FormatString(objAuthor.Name) + " ");
            sb.Append(FormatString(objLibrary.Name) + " ");
            // Each classification adds its own name followed by the names of all its ancestors.
            // For example, a classification Valves under Plumbing adds 'Valves Plumbing '.
            foreach(IPRODUCT_CLASSIFICATION objClassification in objProduct.Classifications)
            {
                IPRODUCT_CLASSIFICATION objCurrentClasif = objClassification;
                while(objCurrentClasif != null)
                {
                    try
                    {
                        sb.Append(objCurrentClasif.Name + " ");
                        objCurrentClasif = objCurrentClasif.Parent;
                    }
                    catch
                    {
                        // If reading a classification or its parent throws, the failure is logged
                        // and only that chain stops; the product's other classifications are still
                        // indexed.
                        ServiceLoggerAncestor.TryLogMessage(string.Format("*** ERROR trying to add a classification to index from one product. It looks like the classification is invalid. Classification number: {0}. Author: {1} - library {2} - product part number: {3}", objCurrentClasif.Number, objProduct.Library.Author.Name, objProduct.Library.Name, objProduct.PartNumber));
                        break;
                    }
                }
            }
            // Ends the third line even when the product has no classifications, keeping exactly
            // five lines per record.
            sb.AppendLine();

            // Append Description
            sb.Append(FormatString(objProduct.Description) + " ");
            // Ends the description line. Tags and parameters follow on the fifth line with no
            // trailing break, so a product with neither still produces an empty fifth line.
            sb.AppendLine();

            // Append tags to the last line of product info
            if(lstTags != null)
            {
                foreach(IEDITABLE_PRODUCT_TAG objTag in lstTags)
                {
                    sb.Append(FormatString(objTag.Name) + " ");
                }
            }

            // Append product parameters after the tags
            if (lstParams != null)
            {
                foreach (KeyValuePair<string, string> param in lstParams)
                {
                    // Each parameter is indexed as 'key value', so a term can match either a
                    // parameter name or its value.
                    sb.Append(FormatString(param.Key + " " + param.Value) + " ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Produces a typical's record in the same five-line shape so both search loops can parse
        /// it. The lines are 'number|name', the TYPICAL marker, author, library and project part
        /// numbers, then the description. After DoRebuildWholeIndex appends it with AppendLine, the
        /// fifth line is empty because typicals have no tags.
        /// </summary>
        string GenerateIndexLines(ILIBRARY_TYPICAL objTypical)
        {
            ILIBRARY objLibrary = objTypical.Library;
            IAUTHOR objAuthor = objLibrary.Author;

            StringBuilder sb = new StringBuilder();

            // Typicals have no classifications
            
            sb.Append(objTypical.Number);
            sb.Append(CONST_C_INDEX_INFO_SEPARATOR);
            sb.Append(objTypical.Name);
            sb.AppendLine();
            sb.Append(CONST_S_TYPICALS_TYPE_IDENTIFIER);
            sb.AppendLine();
            sb.Append(FormatString(objAuthor.Name) + " ");
            sb.Append(FormatString(objLibrary.Name) + " ");
            try { // Allow this to do softly in case there is no similar function in the type
                sb.Append(FormatString(objTypical.Project) + " ");
            } catch { }

            sb.AppendLine();

            // Append description
            sb.Append(FormatString(((ILIBRARY_ITEM)objTypical).Description) + " ");
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Always produces four slots, each closed by '|', and fills only the slots whose graphic
        /// exists. A product with only a 3D drawing gives '|DWG3D=name$size|||'.
        /// </summary>
        static string BuildGraphicsInfoIndexLine(IPRODUCT objProduct)
        {
            StringBuilder sb = new StringBuilder();

            if(objProduct.DWG2D != null)
            {
                IPRODUCT_GRAPHIC objGraphic = objProduct.DWG2D;
                sb.Append(CONST_S_INDEX_DWG2D_INFO + CONST_C_INDEX_KEY_VALUE_SEPARATOR + objGraphic.Filename + CONST_C_INDEX_GRAPHIC_INFO_DETAILS_SEPARATOR + objGraphic.FileSize);
            }

            sb.Append(CONST_C_INDEX_INFO_SEPARATOR);

            if(objProduct.DWG3D != null)
            {
                IPRODUCT_GRAPHIC objGraphic = objProduct.DWG3D;
                sb.Append(CONST_S_INDEX_DWG3D_INFO + CONST_C_INDEX_KEY_VALUE_SEPARATOR + objGraphic.Filename + CONST_C_INDEX_GRAPHIC_INFO_DETAILS_SEPARATOR + objGraphic.FileSize);
            }

            sb.Append(CONST_C_INDEX_INFO_SEPARATOR);

            if(objProduct.RFA != null)
            {
                IPRODUCT_GRAPHIC objGraphic = objProduct.RFA;
                sb.Append(CONST_S_INDEX_RFA_INFO + CONST_C_INDEX_KEY_VALUE_SEPARATOR + objGraphic.Filename + CONST_C_INDEX_GRAPHIC_INFO_DETAILS_SEPARATOR + objGraphic.FileSize);
            }

            sb.Append(CONST_C_INDEX_INFO_SEPARATOR);

            if(objProduct.RVT != null)
            {
                IPRODUCT_GRAPHIC objGraphic = objProduct.RVT;
                sb.Append(CONST_S_INDEX_RVT_INFO + CONST_C_INDEX_KEY_VALUE_SEPARATOR + objGraphic.Filename + CONST_C_INDEX_GRAPHIC_INFO_DETAILS_SEPARATOR + objGraphic.FileSize);
            }

            sb.Append(CONST_C_INDEX_INFO_SEPARATOR);

            String sInfo = sb.ToString();

            return sInfo;
        }

        /// <summary>
        /// Resolves each cached index file to its library from its path: the parent folder name is
        /// the author number and the file name without extension is the library number. Files whose
        /// author or library no longer resolves are skipped silently. The term is turned into
        /// regexes once and reused for every file.
        /// </summary>
        void DoSearchCachedProducts(string sTerm, string[] arrIndexFiles, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            Regex[] arrRegex = GetSearchedTermRegex(sTerm);

            foreach(String sIndexFile in arrIndexFiles)
            {
                FileInfo objFileInfo = new FileInfo(sIndexFile);

                DirectoryInfo objDir = objFileInfo.Directory;

                IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor(objDir.Name);

                if (objAuthor != null)
                {
                    ILIBRARY objLibrary = _objLibraryDAO.GetLibrary(Path.GetFileNameWithoutExtension(objFileInfo.Name), objAuthor);

                    if (objLibrary != null)
                    {
                        DoSearchCachedProducts(arrRegex, sIndexFile, objLibrary, lstResults, objFilter);
                    }
                }
            }
        }

        /// <summary>
        /// Single-file entry used by the library search: it builds the regexes from the term and
        /// searches the given cached file.
        /// </summary>
        void DoSearchCachedProducts(string sTerm, string sIndexFile, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            DoSearchCachedProducts(GetSearchedTermRegex(sTerm), sIndexFile, objLibrary, lstResults, objFilter);
        }

        /// <summary>
        /// Opens the index read-only while still letting other processes read it. A missing file is
        /// not caught here. An access failure is swallowed only when a lock file with the same name
        /// sits beside the index.
        /// </summary>
        void DoSearchCachedProducts(Regex[] arrRegex, string sIndexFile, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            FileStream objStream = null;
            TextReader objReader = null;

            try
            {
                objStream = new FileStream(sIndexFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                objReader = new StreamReader(objStream);

                DoSearchStream(arrRegex, objReader, objLibrary, lstResults, objFilter);
            }
            catch (UnauthorizedAccessException oAuthException)
            {
                // A library whose index is being updated (lock file present) is skipped
                if (!File.Exists(Path.ChangeExtension(sIndexFile, CONST_S_INDEX_LOCK_EXTENSION)))
                {
                    // No update in progress: report the access problem
                    throw oAuthException;
                }
                
            }
            finally
            {
                // Closing the stream before the reader is harmless, because closing a stream a
                // second time through the StreamReader has no further effect.
                if (objStream != null)
                {
                    objStream.Close();
                }

                if (objReader != null)
                {
                    objReader.Close();
                }
            }
        }

        /// <summary>
        /// Reads the file five lines at a time, one record per item, so a record with a different
        /// line count would shift every record after it. The part number,
        /// author/library/classification line, description and tags line are joined with spaces and
        /// scored by Matches. The graphics line is not searched; it only decides whether a hit is a
        /// typical or a product.
        /// </summary>
        void DoSearchStream(Regex[] arrRegex, TextReader objReader, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            String sCurrentLine;
            while((sCurrentLine = objReader.ReadLine()) != null)
            {
                // Get each line and determine how it matches against the query.
                // Firstly, the partnumber of the product indexed is stored.
                string sProductPartNumber = sCurrentLine;
                string sGraphicsLine = objReader.ReadLine(); // graphics information
                string sFirstLine = RetrieveString(objReader.ReadLine()); // author + library + classifications

                // Get the description of this product
                string sDescription = RetrieveString(objReader.ReadLine());

                string sSecondLine = RetrieveString(objReader.ReadLine()); // tags + parameters

                int iRank = Matches(sProductPartNumber + " " + sFirstLine + " " + sDescription + " " + sSecondLine, arrRegex);

                // Any rank of 0 or more is a hit; -1 means at least one term part was not found.
                if(iRank > -1)
                {
                    // Match found!

                    // ADD SPECIAL CASES FOR TYPICALS HERE.
                    if (sGraphicsLine.Equals(CONST_S_TYPICALS_TYPE_IDENTIFIER))
                    {
                        // instantiate the typical
                        
                        String[] arrReadLineParts = sProductPartNumber.Split(CONST_C_INDEX_INFO_SEPARATOR);
                        // For typicals the first line is 'number|name', so only the text before
                        // the first '|' is used as the typical's number.
                        String sTypicalNumber = arrReadLineParts[0];

                        IEDITABLE_TYPICAL objTypical = _objLibraryTypicalDAO.GetTypical(objLibrary, sTypicalNumber);

                        // Typical hits are added directly and never pass through the filter
                        // strategy.
                        lstResults.Add(new TypicalSearchResult(objTypical, iRank));
                    }
                    else
                    {
                        String sCurrentProductPartNumber = sProductPartNumber;
                        String sCurrentGraphicsLine = sGraphicsLine;
                        
                        // The result product is built only from the indexed part number and
                        // description plus this library. It receives the DAO's GetProduct method
                        // as a delegate rather than a loaded product.
                        IPRODUCT objProduct = new XmlHollowDescriptedProduct(sCurrentProductPartNumber, sDescription, objLibrary, _objLibraryDAO.GetProduct);

                        // Graphic file names and sizes parsed from the index go to the filter
                        // alongside the result, so filtering by available graphics needs no
                        // product loading.
                        ProductSearchResultGraphics objGraphicsInfo = GetGraphicsInfo(objProduct, sCurrentGraphicsLine);

                        ProductSearchResult objSearchResult = new ProductSearchResult(objProduct, iRank);

                        // Only products that the filter accepts reach the result collection.
                        if(objFilter.Filter(objSearchResult, objGraphicsInfo))
                        {
                            lstResults.Add(objSearchResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executes the specifed search in all the regitered search indexes in this machine.
        /// </summary>
        /// <param name="sTerm">Text to be searched.</param>
        /// <param name="arrIndexFiles">Index Files to perfoem the search on.</param>
        /// <param name="lstResults">List to be filled with all the products which matched the searched text.</param>
        /// <param name="objCriteria">Criteria to be used to perfom the search.</param>
        /// <param name="objFilter">Filter to be used when the search results are being gathered.</param>
        /// <param name="evBuildString">Delegate that will determine which information contents will be search over.</param>
        void DoSearchCachedCriteria(string sTerm, string[] arrIndexFiles, ICollection<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter, BuildFullSearchedStringHandler evBuildString)
        {
            GetSearchedTermRegex(sTerm);

            foreach(String sIndexFile in arrIndexFiles)
            {
                FileInfo objFileInfo = new FileInfo(sIndexFile);

                DirectoryInfo objDir = objFileInfo.Directory;

                // As in the regex search, the parent folder name gives the author number and the
                // file name gives the library number; files that do not resolve are skipped.
                IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor(objDir.Name);

                if ( objAuthor != null )
                {
                    ILIBRARY objLibrary = _objLibraryDAO.GetLibrary(Path.GetFileNameWithoutExtension(objFileInfo.Name), objAuthor);

                    if ( objLibrary != null )
                    {
                        DoSearchCachedCriteria(sTerm, sIndexFile, objLibrary, lstResults, objCriteria, objFilter, evBuildString);
                    }
                }
            }
        }

        /// <summary>
        /// Per-file criteria search. A missing cached file ends the search of that file quietly and
        /// leaves the results unchanged. An access failure is rethrown unless a lock file sits
        /// beside the index.
        /// </summary>
        void DoSearchCachedCriteria(string sTerm, string sIndexFile, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy, BuildFullSearchedStringHandler evBuildString)
        {
            FileStream objStream = null;
            TextReader objReader = null;

            try
            {
                objStream = new FileStream(sIndexFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                objReader = new StreamReader(objStream);

                DoSearchStream(sTerm, objReader, objLibrary, objCriteria, lstResults, objFilterStrategy, evBuildString);
            }
            catch (FileNotFoundException )
            {
                // Trying to read index file outside the loop that looks for local indexes
                // this exception may happen to traps uxistence after test on loop. Just ignore this exception
                return; 
            }
            catch (UnauthorizedAccessException oAuthException )
            {
                // A library whose index is being updated (lock file present) is skipped
                if(!File.Exists(Path.ChangeExtension(sIndexFile, CONST_S_INDEX_LOCK_EXTENSION)))
                {
                    // No update in progress: report the access problem
                    throw oAuthException;
                }
                return;
            }
            finally
            {
                if (objStream != null)
                {
                    objStream.Close();
                }

                if (objReader != null)
                {
                    objReader.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same five-line reading as the regex search. The text to score is chosen by
        /// evBuildString, and the rank comes from the criteria object, which is given that text and
        /// the raw term.
        /// </summary>
        void DoSearchStream(string sTerm, TextReader objReader, ILIBRARY objLibrary, ISearchCriteria objCriteria, ICollection<ISearchResult> lstResults, IFilterStrategy objFilterStrategy, BuildFullSearchedStringHandler evBuildString)
        {
            String sCurrentLine;
            while ((sCurrentLine = objReader.ReadLine()) != null)
            {
                // Get each line and determine how it matches against the query.
                // Firstly, the partnumber of the product indexed is stored.
                string sProductPartNumber = sCurrentLine;
                string sGraphicsLine = objReader.ReadLine(); // graphics information
                string sFirstLine = RetrieveString(objReader.ReadLine()); // author + library + classifications

                // Get the description of this product
                string sDescription = RetrieveString(objReader.ReadLine());

                string sSecondLine = RetrieveString(objReader.ReadLine()); // tags + parameters

                // evBuildString receives the five lines in record order. For example,
                // BuildDescriptionString passes on only the description, so a term that appears
                // only in the tags cannot make a description search hit.
                int iRank = objCriteria.Matches(evBuildString(sProductPartNumber, sGraphicsLine, sFirstLine, sDescription, sSecondLine), sTerm);

                if (iRank > -1)
                {
                    // Match found!

                    // ADD SPECIAL CASES FOR TYPICALS HERE.
                    if (sGraphicsLine.Equals(CONST_S_TYPICALS_TYPE_IDENTIFIER))
                    {
                        // instantiate the typical

                        String[] arrReadLineParts = sProductPartNumber.Split(CONST_C_INDEX_INFO_SEPARATOR);
                        String sTypicalNumber = arrReadLineParts[0];

                        IEDITABLE_TYPICAL objTypical = _objLibraryTypicalDAO.GetTypical(objLibrary, sTypicalNumber);

                        // Unlike the regex search, a typical whose number no longer resolves is
                        // dropped instead of being added as a result.
                        if (objTypical != null)
                        {
                            lstResults.Add(new TypicalSearchResult(objTypical, iRank));
                        }
                    }
                    else
                    {
                        String sCurrentProductPartNumber = sProductPartNumber;
                        String sCurrentGraphicsLine = sGraphicsLine;

                        IPRODUCT objProduct = new XmlHollowDescriptedProduct(sCurrentProductPartNumber, sDescription, objLibrary, _objLibraryDAO.GetProduct);

                        ProductSearchResultGraphics objGraphicsInfo = GetGraphicsInfo(objProduct, sCurrentGraphicsLine);

                        ProductSearchResult objSearchResult = new ProductSearchResult(objProduct, iRank);

                        if (objFilterStrategy.Filter(objSearchResult, objGraphicsInfo))
                        {
                            lstResults.Add(objSearchResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Search text for full searches: part number, author/library/classifications, description,
        /// and tags with parameters, joined by spaces. The graphics line, passed as the second
        /// parameter, is left out.
        /// </summary>
        String BuildFullString(string sFirstLine, string sSecondLine, string sPreDescriptionLine, string sDescriptionLine, string sPostDescriptionLine)
        {
            return sFirstLine + " " + sPreDescriptionLine + " " + sDescriptionLine + " " + sPostDescriptionLine;
        }

        /// <summary>
        /// Description-only search text.
        /// </summary>
        String BuildDescriptionString(string sFirstLine, string sSecondLine, string sPreDescriptionLine, string sDescriptionLine, string sPostDescriptionLine)
        {
            return sDescriptionLine;
        }

        /// <summary>
        /// Only the fifth line: tag names and, in file records, the product parameters after them.
        /// </summary>
        String BuildTermInTagsString(string sFirstLine, string sSecondLine, string sPreDescriptionLine, string sDescriptionLine, string sPostDescriptionLine)
        {
            return sPostDescriptionLine;
        }

        /// <summary>
        /// Only the first line: a product's part number or a typical's 'number|name'.
        /// </summary>
        String BuildIdentifiersString(string sFirstLine, string sSecondLine, string sPreDescriptionLine, string sDescriptionLine, string sPostDescriptionLine)
        {
            return sFirstLine;
        }

        /// <summary>
        /// Parses a graphics line into a result set. For example,
        /// '|DWG3D=a.dwg$2048||RVT=b.rvt$10|' gives DWG3D (a.dwg, 2048) and RVT (b.rvt, 10), and
        /// leaves DWG2D and RFA unset. Empty slots are dropped by the split. A slot missing its '='
        /// or '$' part, or whose size is not a valid Int64, is skipped by the catches instead of
        /// failing the whole line.
        /// </summary>
        private static ProductSearchResultGraphics GetGraphicsInfo(IPRODUCT objProduct, string sGraphicsLine)
        {
            Dictionary<String, IGraphicResult> dicInfo = new Dictionary<String, IGraphicResult>(StringComparer.InvariantCultureIgnoreCase);

            // Add the combinations to the dictionary.
            // Remove missing info.
            String[] arrInfoParts = sGraphicsLine.Split(new char[] { CONST_C_INDEX_INFO_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

            foreach (String sInfoPart in arrInfoParts)
            {
                try
                {
                    // Handle Key-Value pair.
                    String[] arrTemp = sInfoPart.Split(new char[] { CONST_C_INDEX_KEY_VALUE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                    String[] arrInfoDetails = arrTemp[1].Split(new char[] { CONST_C_INDEX_GRAPHIC_INFO_DETAILS_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                    // Keys are compared ignoring case, and a repeated key keeps its last value.
                    dicInfo[arrTemp[0]] = new GraphicResult(arrInfoDetails[0], Int64.Parse(arrInfoDetails[1]));
                }
                catch (IndexOutOfRangeException) { }
                catch (NullReferenceException) { }
                catch (ArgumentNullException) { }
                catch (FormatException) { }
                catch (OverflowException) { }
            }
            {
                // Slots absent from the dictionary keep whatever a new ProductSearchResultGraphics
                // holds by default.
                ProductSearchResultGraphics objReturn = new ProductSearchResultGraphics();

                if (dicInfo.ContainsKey(CONST_S_INDEX_RFA_INFO)) objReturn.RFA = dicInfo[CONST_S_INDEX_RFA_INFO];
                if (dicInfo.ContainsKey(CONST_S_INDEX_RVT_INFO)) objReturn.RVT = dicInfo[CONST_S_INDEX_RVT_INFO];
                if (dicInfo.ContainsKey(CONST_S_INDEX_DWG2D_INFO)) objReturn.DWG2D = dicInfo[CONST_S_INDEX_DWG2D_INFO];
                if (dicInfo.ContainsKey(CONST_S_INDEX_DWG3D_INFO)) objReturn.DWG3D = dicInfo[CONST_S_INDEX_DWG3D_INFO];

                return objReturn;
            }
        }

        /// <summary>
        /// Every regex must match somewhere in the line, otherwise the result is -1. The rank
        /// starts at -1 and adds each match position plus one, so earlier matches give smaller
        /// ranks. For 'pump valve' against 'valve pump', pump at 6 gives -1+7=6 and valve at 0 adds
        /// 1, giving 7. An empty term yields no regexes and so returns -1.
        /// </summary>
        private static int Matches(String sLine, Regex[] arrRegex)
        {
            int iRank = -1;

            foreach (Regex objRegex in arrRegex)
            {
                Match objMatch = objRegex.Match(sLine);

                if (objMatch != null && objMatch.Success)
                {
                    iRank += objMatch.Index + 1;
                }
                else
                {
                    return -1;
                }
            }

            return iRank;
        }

        /// <summary>
        /// Splits on spaces only and drops empty pieces, so 'a  b' gives two parts while tabs stay
        /// inside a part.
        /// </summary>
        private static String[] ExtractTermParts(String sTerm)
        {
            return sTerm.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Each term part becomes its own case-insensitive regex, and Matches later requires all of
        /// them to match.
        /// </summary>
        private static Regex[] CreateTermsRegex(String[] arrTermParts)
        {
            Regex[] arrFound = new Regex[arrTermParts.Length];

            for (int i = 0; i < arrTermParts.Length; i++)
            {
                // Each term is matched as literal text, not as a regular expression pattern.
                // Characters such as '.', '(' or '*' match themselves.
                arrFound[i] = new Regex(Regex.Escape(arrTermParts[i]), RegexOptions.IgnoreCase);
            }

            return arrFound;
        }

        private static Regex[] GetSearchedTermRegex(String sTerm)
        {
            String[] arrTermParts = ExtractTermParts(sTerm);

            Regex[] arrFound = CreateTermsRegex(arrTermParts);

            return arrFound;
        }

        /// <summary>
        /// Replaces \r\n before lone \r and \n, so a Windows line break becomes one marker rather
        /// than two.
        /// </summary>
        private static String FormatString(String sValue)
        {
            return sValue.Replace("\r\n", CONST_S_INDEX_STRING_NEW_LINE_REPLACEMENT).
                Replace("\r", CONST_S_INDEX_STRING_NEW_LINE_REPLACEMENT).
                Replace("\n", CONST_S_INDEX_STRING_NEW_LINE_REPLACEMENT);
        }

        /// <summary>
        /// Overload for a typical's project: returns its items' part numbers, each followed by a
        /// space, skipping null items. Returns an empty string for a null project.
        /// </summary>
        private String FormatString(IProject objProject)
        {
            if(objProject == null)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();

            foreach(IProjectItem objItem in objProject.GetItems())
            {
                if(objItem != null)
                    sb.Append(String.Format("{0} ", objItem.ProductPartNumber));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Turns the marker back into \r\n. A null line, which ReadLine returns past the end of the
        /// file, becomes an empty string.
        /// </summary>
        private static String RetrieveString(String sValue)
        {
            try
            {
                return sValue.Replace(CONST_S_INDEX_STRING_NEW_LINE_REPLACEMENT, "\r\n");
            }
            catch (NullReferenceException)
            {
                return String.Empty;
            }

        }


        /// <summary>
        /// Compares down to whole seconds and ignores milliseconds, so two write times within the
        /// same second count as equal.
        /// </summary>
        private static bool CompareDate(DateTime dtSource, DateTime dtCompared)
        {
            return dtSource.Year == dtCompared.Year &&
                dtSource.Month == dtCompared.Month &&
                dtSource.Day == dtCompared.Day &&
                dtSource.Hour == dtCompared.Hour &&
                dtSource.Minute == dtCompared.Minute &&
                dtSource.Second == dtCompared.Second;
        }

        /// <summary>
        /// Determines whether an index has been built for the specified library.
        /// </summary>
        /// <param name="objLibrary">The library to evaluate.</param>
        /// <returns></returns>
        public bool IsIndexBuilt(ILIBRARY objLibrary)
        {
            // Returns true only when both copies exist, their write times agree to the second, and
            // no lock file is older than the location index. A lock newer than the index, meaning
            // a running rebuild, does not make it false by itself.
            string sPath = GetLocationIndexFile(objLibrary);

            string sCachedIndexPath = GetCachedIndexFile(objLibrary);

            if (!File.Exists(sCachedIndexPath) || !File.Exists(sPath))
            {
                return false;
            }
            else
            {
                string sLocationIndexLockPath = Path.ChangeExtension(sPath, CONST_S_INDEX_LOCK_EXTENSION);

                if (File.Exists(sLocationIndexLockPath) && File.GetLastWriteTimeUtc(sLocationIndexLockPath) < File.GetLastWriteTimeUtc(sPath))
                {
                    return false;
                }
                else if (!CompareDate(File.GetLastWriteTimeUtc(sCachedIndexPath), File.GetLastWriteTimeUtc(sPath)))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Orders the location index's write time against the library info file from the base
        /// class: negative when the index is older, zero when equal, positive when newer. Without
        /// an index it compares DateTime.MinValue instead, so the result is never positive.
        /// </summary>
        public int CompareIndexDate(ILIBRARY objLibrary)
        {
            string sPath = GetLocationIndexFile(objLibrary);
            String sLibraryInfoPath = GetCurrentLocationLibraryFile(objLibrary);

            if (!File.Exists(sPath))
                return DateTime.MinValue.ToUniversalTime().CompareTo(File.GetLastWriteTimeUtc(sLibraryInfoPath));
            else
                return File.GetLastWriteTimeUtc(sPath).ToUniversalTime().
                    CompareTo(File.GetLastWriteTimeUtc(sLibraryInfoPath).ToUniversalTime());
        }

        /// <summary>
        /// A rebuild counts as running when the lock exists and either no location index exists yet
        /// or the lock was written after the index. RebuildWholeIndex creates the index first and
        /// the lock second, which produces that order.
        /// </summary>
        public bool IsBuildingIndex(ILIBRARY objLibrary)
        {
            String sLocationIndexPath = GetLocationIndexFile(objLibrary);

            String sLocationIndexLockPath = Path.ChangeExtension(sLocationIndexPath, CONST_S_INDEX_LOCK_EXTENSION);

            if (File.Exists(sLocationIndexLockPath))
            {
                if (!File.Exists(sLocationIndexPath))
                {
                    return true;
                }

                if (File.GetLastWriteTimeUtc(sLocationIndexLockPath) > File.GetLastWriteTimeUtc(sLocationIndexPath))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Brings both copies up to date for one library in a fixed order. An empty location index
        /// is deleted. A lock newer than an existing index means another process is rebuilding, so
        /// the method returns without touching anything. Any other lock is stale and is removed. A
        /// missing location index is rebuilt. Finally, the cached copy is replaced when it is
        /// missing or its write time differs from the location index's.
        /// </summary>
        public void CheckIndex(ILIBRARY objLibrary)
        {
            string sCachedIndexPath = GetCachedIndexFile(objLibrary);
            string sLocationIndexPath = GetLocationIndexFile(objLibrary);

            if (File.Exists(sLocationIndexPath))
            {
                // Reads the whole file only to find out whether it has any lines. Deletion
                // failures are ignored, and the later existence check decides whether to rebuild.
                String[] arrLines = File.ReadAllLines(sLocationIndexPath);
                if (arrLines.Length == 0)
                {
                    try
                    {
                        File.Delete(sLocationIndexPath);
                    }
                    catch { }
                }
            }

            String sLocationIndexLockPath = Path.ChangeExtension(sLocationIndexPath, CONST_S_INDEX_LOCK_EXTENSION);
            
            if (File.Exists(sLocationIndexLockPath))
            {
                // If the lock was written after an existing index, a rebuild is in progress and
                // the method returns. If a lock exists but the index is missing, the lock is
                // treated as stale, deleted, and the index is rebuilt below.
                if (File.Exists(sLocationIndexPath) && File.GetLastWriteTimeUtc(sLocationIndexLockPath) > File.GetLastWriteTimeUtc(sLocationIndexPath))
                {
                    // Someone is rebuilding the index. Wait until this process finishes.
                    return;
                }
                else
                {
                    try
                    {
                        File.Delete(sLocationIndexLockPath);
                    }
                    catch { }
                }
            }

            // The lock file has been erased. The index needs to be rebuilt (from scratch)
            if (!File.Exists(sLocationIndexPath))
            {
                RebuildWholeIndex(objLibrary, sLocationIndexPath, sLocationIndexLockPath);
            }

            // Runs after a successful rebuild too, so a freshly written location index is copied
            // into the cache in the same call.
            if (!File.Exists(sCachedIndexPath) || !CompareDate(File.GetLastWriteTimeUtc(sCachedIndexPath), File.GetLastWriteTimeUtc(sLocationIndexPath)))
            {
                // The index on the client machine needs an update
                UpdateCachedIndex(sLocationIndexPath, sCachedIndexPath);
            }
        }

        /// <summary>
        /// Overwrites any existing cached copy.
        /// </summary>
        void UpdateCachedIndex(string sLocationIndexPath, string sCachedIndexPath)
        {
            File.Copy(sLocationIndexPath, sCachedIndexPath, true);
        }

        /// <summary>
        /// Creates an empty index before the lock so that the lock's write time is later;
        /// IsBuildingIndex, CheckIndex and ClearIndex read that as a rebuild in progress. The
        /// finally block removes the lock whether or not the rebuild succeeds.
        /// </summary>
        void RebuildWholeIndex(ILIBRARY objLibrary, string sLocationIndexPath, string sLocationLockPath)
        {
            try
            {
                if (!File.Exists(sLocationIndexPath))
                {
                    File.WriteAllText(sLocationIndexPath, "");
                }

                // Any old lock is deleted and a new one written, so the lock carries a current
                // write time.
                if (File.Exists(sLocationLockPath))
                {
                    File.Delete(sLocationLockPath);
                }

                File.WriteAllText(sLocationLockPath, "");

                DoRebuildWholeIndex(objLibrary, sLocationIndexPath);
            }
            finally
            {
                if (File.Exists(sLocationLockPath))
                {
                        File.Delete(sLocationLockPath);
                }
            }
        }

        /// <summary>
        /// Collects all product records and then all typical records into one string and writes it
        /// in a single pass. Each product record carries its tags and, when its part number is in
        /// the family map, the parameters its family defines for it.
        /// </summary>
        void DoRebuildWholeIndex(ILIBRARY objLibrary, String sLocationIndexPath)
        {
            StringBuilder sb = new StringBuilder();

            List<IEDITABLE_PRODUCT> lstProducts = new List<IEDITABLE_PRODUCT>();
            _objLibraryDAO.LoadAllProducts(lstProducts, objLibrary);
            
            List<IEDITABLE_TYPICAL> lstTypicals = new List<IEDITABLE_TYPICAL>();
            _objLibraryTypicalDAO.LoadAllTypicals(lstTypicals, objLibrary);

            // Families are looked up once for all products and keyed by part number.
            Dictionary<String, IEDITABLE_PRODUCT_FAMILY> mapFamilies = _objLibraryDAO.GetFamilyByProdPartNumber(objLibrary, lstProducts);
            foreach (IEDITABLE_PRODUCT objProduct in lstProducts)
            {
                IList<IEDITABLE_PRODUCT_TAG> objTags = new List<IEDITABLE_PRODUCT_TAG>();
                _objLibraryDAO.LoadProductTags(objTags, objLibrary, objProduct);

                IEnumerable<KeyValuePair<string, string>> attributes = null;

                if (mapFamilies.ContainsKey(objProduct.PartNumber))
                {
                    attributes = mapFamilies[objProduct.PartNumber].GetProductParameters(objProduct.PartNumber);
                }

                sb.AppendLine(GenerateIndexLines(objProduct, objTags, attributes));
            }

            foreach(IEDITABLE_TYPICAL objTypical in lstTypicals)
            {
                sb.AppendLine(GenerateIndexLines(objTypical));
            }

            // OpenOrCreate does not truncate, so the write starts at the beginning of the existing
            // file; RebuildWholeIndex passes a freshly created empty file. FileShare.None keeps
            // other handles from opening the file while it is written.
            using (FileStream objStream = new FileStream(sLocationIndexPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                using (TextWriter objWriter = new StreamWriter(objStream))
                {
                    objWriter.Write(sb.ToString());
                    objWriter.Flush();
                }
            }
        }

        /// <summary>
        /// Deletes both index copies unless a rebuild is running, in which case it throws
        /// SearchIndexException and deletes nothing. A stale lock file is left in place.
        /// </summary>
        public void ClearIndex(ILIBRARY objLibrary)
        {
            String sCachedIndexPath = GetCachedIndexFile(objLibrary);

            String sLocationIndexPath = GetLocationIndexFile(objLibrary);

            String sLocationIndexLockPath = Path.ChangeExtension(sLocationIndexPath, CONST_S_INDEX_LOCK_EXTENSION);

            if (File.Exists(sLocationIndexLockPath) && File.Exists(sLocationIndexPath) && File.GetLastWriteTimeUtc(sLocationIndexLockPath) > File.GetLastWriteTimeUtc(sLocationIndexPath))
            {
                throw new SearchIndexException("Error while attemping to clean locked index");
            }

            if (File.Exists(sLocationIndexPath))
            {
                File.Delete(sLocationIndexPath);
            }

            if (File.Exists(sCachedIndexPath))
            {
                File.Delete(sCachedIndexPath);
            }
        }

        /// <summary>
        /// Deletes the lock, the location index and the cached copy without checking whether a
        /// rebuild is running.
        /// </summary>
        public void ClearIndexAndLocks(ILIBRARY objLibrary)
        {
            String sCachedIndexPath = GetCachedIndexFile(objLibrary);

            String sLocationIndexPath = GetLocationIndexFile(objLibrary);

            String sLocationIndexLockPath = Path.ChangeExtension(sLocationIndexPath, CONST_S_INDEX_LOCK_EXTENSION);

            if (File.Exists(sLocationIndexLockPath))
            {
                File.Delete(sLocationIndexLockPath);
            }

            if (File.Exists(sLocationIndexPath))
            {
                File.Delete(sLocationIndexPath);
            }

            if (File.Exists(sCachedIndexPath))
            {
                File.Delete(sCachedIndexPath);
            }
        }

        /// <summary>
        /// Removes only the lock file and leaves both index copies as they are.
        /// </summary>
        public void ForceClearLocks(ILIBRARY objLibrary)
        {
            string sCachedIndexPath = GetCachedIndexFile(objLibrary);

            string sLocationIndexPath = GetLocationIndexFile(objLibrary);

            String sLocationIndexLockPath = Path.ChangeExtension(sLocationIndexPath, CONST_S_INDEX_LOCK_EXTENSION);

            if (File.Exists(sLocationIndexLockPath))
            {
                File.Delete(sLocationIndexLockPath);
            }
        }

        /// <summary>
        /// Searches every cached index of every author, so only libraries whose index CheckIndex
        /// has copied into the cache can be found.
        /// </summary>
        public void SearchTerm(string sTerm, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            // Search through all the libraries indexes from the all authors.
            String[] arrIndexFiles = Directory.GetFiles(_sCachedIndexRootPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedProducts(sTerm, arrIndexFiles, lstResults, objFilter);
        }

        /// <summary>
        /// Searches only this library's cached copy. If that file is missing, FileStream throws
        /// FileNotFoundException, which this regex path does not catch.
        /// </summary>
        public void SearchTerm(string sTerm, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            string sCachedIndexPath = GetCachedIndexFile(objLibrary);

            DoSearchCachedProducts(sTerm, sCachedIndexPath, objLibrary, lstResults, objFilter);
        }

        /// <summary>
        /// Limits the search to the author's cache folder, which is created if missing, so an
        /// author with no cached libraries yields no results.
        /// </summary>
        public void SearchTerm(string sTerm, IAUTHOR objAuthor, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter)
        {
            string sIndexPath = GetCachedIndexDirectory(objAuthor.Number);

            // Search through all the libraries indexes from the specified author
            String[] arrIndexFiles = Directory.GetFiles(sIndexPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedProducts(sTerm, arrIndexFiles, lstResults, objFilter);
        }

        /// <summary>
        /// Criteria variants of SearchTerm score the full text built by BuildFullString.
        /// </summary>
        public void SearchTerm(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            // Search through all the libraries indexes from the all authors.
            String[] arrIndexFiles = Directory.GetFiles(_sCachedIndexRootPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedCriteria(sTerm, arrIndexFiles, lstResults, objCriteria, objFilterStrategy, BuildFullString);
        }

        /// <summary>
        /// A missing cached file for this library yields no results rather than an exception.
        /// </summary>
        public void SearchTerm(string sTerm, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter)
        {
            string sCachedIndexPath = GetCachedIndexFile(objLibrary);

            DoSearchCachedCriteria(sTerm, sCachedIndexPath, objLibrary, lstResults, objCriteria, objFilter, BuildFullString);
        }

        public void SearchTerm(string sTerm, IAUTHOR objAuthor, ICollection<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter)
        {
            string sIndexPath = GetCachedIndexDirectory(objAuthor.Number);

            // Search through all the libraries indexes from the specified author
            String[] arrIndexFiles = Directory.GetFiles(sIndexPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedCriteria(sTerm, arrIndexFiles, lstResults, objCriteria, objFilter, BuildFullString);
        }

        /// <summary>
        /// Scores only the tags-and-parameters line of every cached index.
        /// </summary>
        public void SearchTermInTags(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            // Search through all the libraries indexes from the all authors.
            String[] arrIndexFiles = Directory.GetFiles(_sCachedIndexRootPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedCriteria(sTerm, arrIndexFiles, lstResults, objCriteria, objFilterStrategy, BuildTermInTagsString);
        }

        public void SearchTermInTags(string sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            string sCachedIndexPath = GetCachedIndexFile(objLibrary);

            DoSearchCachedCriteria(sTerm, sCachedIndexPath, objLibrary, lstResults, objCriteria, objFilterStrategy, BuildTermInTagsString);
        }

        /// <summary>
        /// Scores only the first line, so a term can match part numbers and typical numbers or
        /// names.
        /// </summary>
        public void SearchIdentifiers(String sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            // Search through all the libraries indexes from the all authors.
            String[] arrIndexFiles = Directory.GetFiles(_sCachedIndexRootPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedCriteria(sTerm, arrIndexFiles, lstResults, objCriteria, objFilterStrategy, BuildIdentifiersString);
        }

        public void SearchIdentifiers(String sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            string sCachedIndexPath = GetCachedIndexFile(objLibrary);

            DoSearchCachedCriteria(sTerm, sCachedIndexPath, objLibrary, lstResults, objCriteria, objFilterStrategy, BuildIdentifiersString);
        }

        /// <summary>
        /// Scores only the description line of every cached index.
        /// </summary>
        public void SearchDescription(string sTerm, IList<ISearchResult> lstSearchResult, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            // Search through all the libraries indexes from the all authors.
            String[] arrIndexFiles = Directory.GetFiles(_sCachedIndexRootPath, "*." + CONST_S_INDEX_EXTENSION, SearchOption.AllDirectories);

            DoSearchCachedCriteria(sTerm, arrIndexFiles, lstSearchResult, objCriteria, objFilterStrategy, BuildDescriptionString);
        }

        public void SearchDescription(String sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy)
        {
            String sCachedIndexPath = GetCachedIndexFile(objLibrary);

            DoSearchCachedCriteria(sTerm, sCachedIndexPath, objLibrary, lstResults, objCriteria, objFilterStrategy, BuildDescriptionString);
        }

        /// <summary>
        /// Parameters follow record order: part number line, graphics line,
        /// author/library/classifications, description, tags and parameters. Each implementation
        /// chooses which of these lines to score.
        /// </summary>
        delegate String BuildFullSearchedStringHandler(string sFirstLine, string sSecondLine, string sPreDescriptionLine, string sDescriptionLine, string sPostDescriptionLine);

        /// <summary>
        /// Scores one item against the term without reading any index file. It regenerates the
        /// item's record in memory with live tags and family parameters, then scores the same text
        /// a full search uses. Items that are neither typicals nor products return -1.
        /// </summary>
        public int MatchDetails(string sTerm, ILIBRARY_ITEM objItem, ISearchCriteria objCriteria)
        {
            // ADD SPECIAL CASES FOR TYPICALS HERE.
            string sIndexLines;
            if (objItem is ILIBRARY_TYPICAL)
            {

                sIndexLines = GenerateIndexLines((ILIBRARY_TYPICAL)objItem);
            }
            else if (objItem is IPRODUCT)
            {
                IList<IEDITABLE_PRODUCT_TAG> objTags = new List<IEDITABLE_PRODUCT_TAG>();
                _objLibraryDAO.LoadProductTags(objTags, objItem.Library, objItem as IEDITABLE_PRODUCT);

                IEnumerable<KeyValuePair<string, string>> attributes = null;

                IPRODUCT_FAMILY family = _objLibraryDAO.GetFamilyByProdPartNumber(objItem.Library, (objItem as IEDITABLE_PRODUCT).PartNumber);

                if (family != null)
                {
                    attributes = family.GetProductParameters((objItem as IEDITABLE_PRODUCT).PartNumber);
                }

                sIndexLines = GenerateIndexLines((IPRODUCT)objItem, objTags, attributes);
            }
            else
            {
                return -1;
            }

            TextReader objReader = new StringReader(sIndexLines);
            string sPartNumber = objReader.ReadLine();
            string sGraphicsLine = objReader.ReadLine(); // Graphic file names, not searched
            string sFirstLine = RetrieveString(objReader.ReadLine());
            string sSecondLine = RetrieveString(objReader.ReadLine());
            string sThirdLine = RetrieveString(objReader.ReadLine());

            // The five regenerated lines are passed in record order, and BuildFullString leaves
            // out the graphics line.
            return objCriteria.Matches(BuildFullString(sPartNumber, sGraphicsLine, sFirstLine, sSecondLine, sThirdLine), sTerm);
        }

        /// <summary>
        /// Scores only a product's tag names, without parameters; typicals have no tags and always
        /// give -1.
        /// </summary>
        public int MatchTags(string sTerm, ILIBRARY_ITEM objItem, ISearchCriteria objCriteria)
        {
            // ADD SPECIAL CASES FOR TYPICALS HERE.
            if (objItem is ILIBRARY_TYPICAL)
            {
                return -1;
            }

            IList<IEDITABLE_PRODUCT_TAG> objTags = new List<IEDITABLE_PRODUCT_TAG>();
            _objLibraryDAO.LoadProductTags(objTags, objItem.Library, objItem as IEDITABLE_PRODUCT);

            // Parameters are passed as null, so the fifth line holds tag names only, unlike file
            // records where parameters follow the tags.
            String sIndexLines = GenerateIndexLines((IPRODUCT)objItem, objTags, null);

            TextReader objReader = new StringReader(sIndexLines);
            string sPartNumber = objReader.ReadLine();
            string sGraphicsLine = objReader.ReadLine(); // Graphic file names, not searched
            string sFirstLine = RetrieveString(objReader.ReadLine());
            string sSecondLine = RetrieveString(objReader.ReadLine());
            string sThirdLine = RetrieveString(objReader.ReadLine());

            return objCriteria.Matches(BuildTermInTagsString(sPartNumber, sGraphicsLine, sFirstLine, sSecondLine, sThirdLine), sTerm);
        }

        #region IProductSearchDAO Members

        /// <summary>
        /// Both overrides do nothing, so calling them changes neither searching nor the index
        /// files.
        /// </summary>
        public override void DisableCaching()
        {
        }

        public override void EnableCaching()
        {
        }

        #endregion
    }
}
