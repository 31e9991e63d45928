/*
 * Lets DAO code that fills an IList of products feed search results instead. Add is the only
 * member that does work; every other list member throws NotSupportedException. Add wraps the
 * product in a ProductSearchResult with relevancy 0 and describes each drawing or model file the
 * product has as a GraphicResult. It adds the result to the result set only when the graphic
 * filter accepts it. The adapter keeps no items, so it cannot be read back or counted.
 */
using System;
using System.Collections.Generic;

namespace PELRIMEX.Core.Entities.Search.Helpers
{
    public class ListProductAdapter : IList<IEDITABLE_PRODUCT>
    {
        private ISearchResultSet _objSearchResultSet;
        /// <summary>
        /// Add calls Filter on this for every product, so a null filter fails on the first Add.
        /// </summary>
        private IFilterStrategy _objGraphicFilter;

        public ListProductAdapter(ISearchResultSet objSearchResult, IFilterStrategy objGraphicFilter)
        {
            _objSearchResultSet = objSearchResult;
            _objGraphicFilter = objGraphicFilter;
        }

        /// <summary>
        /// Lookup, positioning and removal are unsupported because nothing is stored.
        /// </summary>
        public int IndexOf(IEDITABLE_PRODUCT item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, IEDITABLE_PRODUCT item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public IEDITABLE_PRODUCT this[int index]
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public void Add(IEDITABLE_PRODUCT objItem)
        {
            // Relevancy starts at 0; ProductSearchResult exposes a setter for later changes.
            ProductSearchResult objSearchResult = new ProductSearchResult(objItem, 0);
            ProductSearchResultGraphics objGraphics = new ProductSearchResultGraphics();

            // Each missing attachment leaves its slot on the graphics object unset; e.g. a product
            // with only a 2D DWG gets only DWG2D filled.
            if (objItem.DWG2D != null)
            {
                objGraphics.DWG2D = new GraphicResult(objItem.DWG2D.Filename, objItem.DWG2D.FileSize);
            }
            if (objItem.DWG3D != null)
            {
                objGraphics.DWG3D = new GraphicResult(objItem.DWG3D.Filename, objItem.DWG3D.FileSize);
            }
            if (objItem.RFA != null)
            {
                objGraphics.RFA = new GraphicResult(objItem.RFA.Filename, objItem.RFA.FileSize);
            }
            if (objItem.RVT != null)
            {
                objGraphics.RVT = new GraphicResult(objItem.RVT.Filename, objItem.RVT.FileSize);
            }

            // The filter sees the result together with the graphics built above; a false answer
            // drops the product without any signal.
            if (_objGraphicFilter.Filter(objSearchResult, objGraphics))
            {
                _objSearchResultSet.AddResult(objSearchResult);
            }
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(IEDITABLE_PRODUCT item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(IEDITABLE_PRODUCT[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Count and IsReadOnly also throw, so callers that inspect the list before adding will
        /// fail.
        /// </summary>
        public int Count
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsReadOnly
        {
            get { throw new NotSupportedException(); }
        }

        public bool Remove(IEDITABLE_PRODUCT item)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<IEDITABLE_PRODUCT> GetEnumerator()
        {
            throw new NotSupportedException();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException();
        }
    }
}
