using System;
using System.Collections.Generic;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Entities.Search.Fields;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// The search fields (one instance each per start of the core, since searches tell fields apart
    /// by their criteria type), conditions, graphic filters, and the searches of one location.
    /// </summary>
    public class SearchServices
    {
        private static readonly object _objLocker = new object();
        private static List<ISearchField> _lstFields;
        private static DAO.IDAOFactory _objFieldsFactory;
        private static ISearchField _objAllFields, _objAuthorField, _objLibraryField;

        private ILOCATION _objLocation;

        internal SearchServices(ILOCATION objLocation)
        {
            _objLocation = objLocation;
        }

        private static void CreateFields()
        {
            lock (_objLocker)
            {
                // The fields search through the factory the core was started with, so a new
                // start makes new fields.
                DAO.IDAOFactory objFactory = ServiceManager.Current.DAOFactory;
                if (_lstFields != null && _objFieldsFactory == objFactory) return;
                _objFieldsFactory = objFactory;
                _objAllFields = new AllFieldsField(objFactory);
                _objAuthorField = new AuthorField(objFactory);
                _objLibraryField = new LibraryField(objFactory);
                _lstFields = new List<ISearchField>
                {
                    _objAllFields, new ItemIdField(objFactory), new ItemDescriptionField(objFactory),
                    new AllTagsField(objFactory), new AuthorTagsField(objFactory), new UserTagsField(objFactory),
                    _objAuthorField, _objLibraryField, new FamilyParameterField(objFactory)
                };
            }
        }

        public static ISearchField AuthorField { get { CreateFields(); return _objAuthorField; } }

        public static ISearchField LibraryField { get { CreateFields(); return _objLibraryField; } }

        public static ISearchField DefaultField { get { CreateFields(); return _objAllFields; } }

        public static ISearchCriteria DefaultCriteria { get { return DefaultField.CriteriaType.AvaliableCriterias[0]; } }

        public static void LoadAllFields(IList<ISearchField> lstFields)
        {
            CreateFields();
            foreach (ISearchField objField in _lstFields)
                lstFields.Add(objField);
        }

        /// <summary>
        /// A condition on the field, or null when there is no term to search for.
        /// </summary>
        public static SearchCondition CreateNewCondition(object objTerm, ISearchField objField, ISearchCriteria objCriteria)
        {
            if (objTerm == null || (objTerm is string && ((string)objTerm).Trim().Length == 0))
                return null;
            return new SearchCondition(objField, objCriteria, objTerm);
        }

        public static IFilterStrategy GetFilterStrategy(SearchGraphicFilter eGraphicFilter)
        {
            return new GraphicFilterStrategy(eGraphicFilter);
        }

        /// <summary>
        /// Runs a search of all the conditions in this location, keeping products that have one of
        /// the graphic kinds asked for.
        /// </summary>
        public AllConditionsSearch SearchAllConditions(IList<SearchCondition> lstConditions, SearchGraphicFilter eGraphicFilter)
        {
            AllConditionsSearch objSearch = new AllConditionsSearch(lstConditions, GetFilterStrategy(eGraphicFilter));
            objSearch.RefreshResults(_objLocation);
            return objSearch;
        }

        private class GraphicFilterStrategy : IFilterStrategy
        {
            private SearchGraphicFilter _eFilter;

            public GraphicFilterStrategy(SearchGraphicFilter eFilter)
            {
                _eFilter = eFilter;
            }

            public bool Filter(ISearchResult objResult, ProductSearchResultGraphics objGraphics)
            {
                if (objResult is ITypicalSearchResult)
                    return Has(SearchGraphicFilter.Typical);
                if (_eFilter == SearchGraphicFilter.ALL)
                    return true;
                return (Has(SearchGraphicFilter.DWG2D) && objGraphics.DWG2D != null)
                    || (Has(SearchGraphicFilter.DWG3D) && objGraphics.DWG3D != null)
                    || (Has(SearchGraphicFilter.RFA) && objGraphics.RFA != null)
                    || (Has(SearchGraphicFilter.RVT) && objGraphics.RVT != null);
            }

            private bool Has(SearchGraphicFilter eFlag)
            {
                return (_eFilter & eFlag) == eFlag;
            }
        }
    }
}
