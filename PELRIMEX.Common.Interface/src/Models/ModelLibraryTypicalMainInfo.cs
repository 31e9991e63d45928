/*
 * Carries the key of a typical: its project and, for library typicals, the author and library
 * numbers. ModelProjectTypical reads all three on construction, and when either number is null or
 * empty it looks up a local typical instead of a library one.
 */
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    public abstract class ATypicalMainInfo
    {
        #region Public members

        public PELRIMEXProject Project
        {
            get; set;
        }
        #endregion Public members
        #region Constructors

        protected ATypicalMainInfo()
        {
        }

        #endregion Constructors
    }

    public class LibraryTypicalMainInfo : ATypicalMainInfo
    {
        #region Public members

        public string AuthorNumber
        {
            get; set;
        }

        public string LibraryNumber
        {
            get;
            set;
        }

        #endregion Public members

        #region Constructors

        public LibraryTypicalMainInfo()
        {

        }
        #endregion Constructors
    }
}
