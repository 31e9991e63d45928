/*
 * Search hit for a library typical. It holds the typical, returned both as Typical and as the
 * generic Item, together with a relevancy score that stays writable after construction. Unlike
 * product hits, it carries no graphic information.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search
{
    public class TypicalSearchResult : ITypicalSearchResult,
        R_RALMETEC2013_0006,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007
    {
        private ILIBRARY_TYPICAL _objTypical;
        private int _iRelevancy;

        public TypicalSearchResult(ILIBRARY_TYPICAL objTypical, int iRelevancy)
        {
            _objTypical = objTypical;
            _iRelevancy = iRelevancy;
        }

        public ILIBRARY_TYPICAL Typical
        {
            get
            {
                return _objTypical;
            }
        }

        public int Relevancy
        {
            get
            {
                return _iRelevancy;
            }
            set
            {
                _iRelevancy = value;
            }
        }

        /// <summary>
        /// Lets code that handles any hit reach the library item without knowing it is a typical.
        /// </summary>
        public ILIBRARY_ITEM Item
        {
            get { return _objTypical; }
        }
    }
}
