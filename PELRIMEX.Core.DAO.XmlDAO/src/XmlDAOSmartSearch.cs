/*
 * Stores a location's saved searches in one XML file, each as a search element keyed by its nb
 * attribute with one cond child per condition. The DAO itself only saves, removes and lists;
 * turning a search into XML and back is done by the internal XmlSearchSerializer, which the shared
 * folder store also uses. Writing records each condition's field and criteria by name and its term
 * with a type tag; reading looks these up again, drops any condition that does not resolve and
 * wraps the rest in an AllConditionsSearch with the ALL filter strategy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Entities.Search.Fields;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Saved searches of a location, in SmartSearches\searches.xml:
    /// &lt;searches&gt;&lt;search nb nm&gt;&lt;cond field criteria ttype term author/&gt;…&lt;/search&gt;&lt;/searches&gt;.
    /// </summary>
    public class XmlDAOSmartSearch : AXMLLocationAwareDAO, ISmartSearchDAO
    {
        SingleDepthXmlDB _objDB;

        public XmlDAOSmartSearch(ILOCATION objLocation) : base(objLocation)
        {
            // The store sits at SmartSearches\searches.xml under the location path.
            _objDB = XmlSearchSerializer.CreateDB(Path.Combine(objLocation.Path, "SmartSearches", "searches.xml"));
        }

        public void Post(ISmartSearch objSmartSearch)
        {
            // The node is keyed by the search number, and Commit writes the change at once.
            _objDB.SaveNode(XmlSearchSerializer.WriteSearch(objSmartSearch));
            _objDB.Commit();
        }

        public void Remove(ISmartSearch objSmartSearch)
        {
            _objDB.RemoveNode(objSmartSearch.Number);
            _objDB.Commit();
        }

        public void LoadAll(IList<ISmartSearch> lstSmartSearches)
        {
            foreach (XmlNode objNode in _objDB.GetAllNodes())
            {
                // Appends each stored search, built through the smart search factory with the
                // conditions from ReadSearch.
                lstSmartSearches.Add(ServiceManager.Current.EntitiesFactory.SmartSearchFactory.CreateSmartSearch(
                    AXmlDB.GetStringAttribute(objNode, XmlSearchSerializer.CONST_S_ATT_NUMBER), AXmlDB.GetStringAttribute(objNode, XmlSearchSerializer.CONST_S_ATT_NAME),
                    XmlSearchSerializer.ReadSearch(objNode, _objLocation), _objLocation));
            }
        }

        public override void DisableCaching() { }
        public override void EnableCaching() { }
    }

    /// <summary>
    /// Writes a search's conditions as &lt;cond&gt; elements and builds the search back from them. A term
    /// is kept as text, an author by number and a library by number with its author's number.
    /// </summary>
    internal static class XmlSearchSerializer
    {
        internal const string CONST_S_ATT_NUMBER = "nb";
        internal const string CONST_S_ATT_NAME = "nm";
        const string CONST_S_CONDITION_TAG = "cond";

        internal static SingleDepthXmlDB CreateDB(string sPath)
        {
            // Root element searches, child element search, key attribute nb; both search stores
            // are created here.
            return new SingleDepthXmlDB(sPath, "searches", "search", CONST_S_ATT_NUMBER);
        }

        internal static XmlNode WriteSearch(ISmartSearch objSmartSearch)
        {
            XmlNode objNode = AXmlDB.CreateNewEmptyElement("search");
            AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_NUMBER, objSmartSearch.Number);
            AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_NAME, objSmartSearch.Name);
            foreach (SearchCondition objCondition in objSmartSearch.Search.Conditions)
            {
                // Each condition becomes one cond child holding field and criteria names, a ttype
                // tag and the term.
                XmlNode objConditionNode = AXmlDB.CreateNewEmptyElement(CONST_S_CONDITION_TAG, objNode);
                AXmlDB.SetStringAttribute(objConditionNode, "field", objCondition.Field.Name);
                AXmlDB.SetStringAttribute(objConditionNode, "criteria", objCondition.Criteria.Name);
                object objTerm = objCondition.OriginalTerm;
                // Library is tested before author, so an object implementing both is stored as a
                // library; a library also records its author's number because ReadSearch must
                // resolve the author first.
                if (objTerm is ILIBRARY)
                {
                    AXmlDB.SetStringAttribute(objConditionNode, "ttype", "library");
                    AXmlDB.SetStringAttribute(objConditionNode, "term", ((ILIBRARY)objTerm).Number);
                    AXmlDB.SetStringAttribute(objConditionNode, "author", ((ILIBRARY)objTerm).Author.Number);
                }
                else if (objTerm is IAUTHOR)
                {
                    AXmlDB.SetStringAttribute(objConditionNode, "ttype", "author");
                    AXmlDB.SetStringAttribute(objConditionNode, "term", ((IAUTHOR)objTerm).Number);
                }
                else
                {
                    // Other terms store their runtime type name and invariant text, e.g. int 42
                    // gives ttype Int32 and term 42, double 2.5 gives Double and 2.5; ReadSearch
                    // parses these two names back and keeps any other as a string.
                    AXmlDB.SetStringAttribute(objConditionNode, "ttype", objTerm.GetType().Name);
                    AXmlDB.SetStringAttribute(objConditionNode, "term", Convert.ToString(objTerm, CultureInfo.InvariantCulture));
                }
            }
            return objNode;
        }

        /// <summary>
        /// Conditions whose field, criteria, author or library no longer resolve are left out.
        /// </summary>
        internal static ISearch ReadSearch(XmlNode objNode, ILOCATION objLocation)
        {
            List<ISearchField> lstFields = new List<ISearchField>();
            // All known fields are loaded on every read.
            SearchServices.LoadAllFields(lstFields);

            List<SearchCondition> lstConditions = new List<SearchCondition>();
            // The cond tag is matched case-sensitively, unlike the field and criteria names below.
            foreach (XmlNode objConditionNode in objNode.ChildNodes.OfType<XmlElement>().Where(objItem => objItem.Name == CONST_S_CONDITION_TAG))
            {
                string sFieldName = AXmlDB.GetStringAttribute(objConditionNode, "field");
                ISearchField objField = lstFields.FirstOrDefault(objItem => objItem.Name.Equals(sFieldName, StringComparison.InvariantCultureIgnoreCase));
                if (objField == null)
                    continue;
                string sCriteriaName = AXmlDB.GetStringAttribute(objConditionNode, "criteria");
                // Criteria are looked up only among those the field's criteria type offers,
                // ignoring case.
                ISearchCriteria objCriteria = objField.CriteriaType.AvaliableCriterias.FirstOrDefault(objItem => objItem.Name.Equals(sCriteriaName, StringComparison.InvariantCultureIgnoreCase));
                string sTerm = AXmlDB.GetStringAttribute(objConditionNode, "term");
                object objTerm;
                // The type tags are compared exactly as WriteSearch writes them.
                switch (AXmlDB.GetStringAttribute(objConditionNode, "ttype"))
                {
                    case "author":
                        objTerm = ((AuthorField)SearchServices.AuthorField).GetAuthorObject(sTerm, objLocation);
                        break;
                    case "library":
                        // A library term needs its author first; when the author is not found or
                        // is not an editable author, the term stays null.
                        IEDITABLE_AUTHOR objAuthor = ((AuthorField)SearchServices.AuthorField).GetAuthorObject(AXmlDB.GetStringAttribute(objConditionNode, "author"), objLocation) as IEDITABLE_AUTHOR;
                        objTerm = objAuthor == null ? null : ((LibraryField)SearchServices.LibraryField).GetLibraryObject(sTerm, objLocation, objAuthor);
                        break;
                    case "Int32":
                        // Parsing with the invariant culture, as WriteSearch formats, keeps a
                        // value like 2.5 readable whatever the current culture.
                        objTerm = int.Parse(sTerm, CultureInfo.InvariantCulture);
                        break;
                    case "Double":
                        objTerm = double.Parse(sTerm, CultureInfo.InvariantCulture);
                        break;
                    default:
                        objTerm = sTerm;
                        break;
                }
                // A condition is dropped when its criteria or its term did not resolve.
                if (objCriteria != null && objTerm != null)
                    lstConditions.Add(new SearchCondition(objField, objCriteria, objTerm));
            }
            return new AllConditionsSearch(lstConditions, SearchServices.GetFilterStrategy(SearchGraphicFilter.ALL));
        }
    }
}
