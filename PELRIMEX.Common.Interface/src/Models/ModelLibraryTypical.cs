/*
 * Presents a typical that is backed by a library typical info or an editable typical, exposing it
 * through the library, typical and requirement interfaces this class implements. Number, Name,
 * Description, Thumbnail and Project are copied from the source into local fields on the first
 * read by InitializeAttributes. Setters change only those local copies, never the wrapped source,
 * and raise PropertyChanged. The product list, product groups, preview image and project file info
 * are each built on first use and then cached.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Typicals.LibraryTypicals;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Utils.IOLongPaths;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// Wraps either a library typical info or an editable typical, and copies its fields lazily on
    /// first read.
    /// </summary>
    public class ModelLibraryTypical : IEDITABLE_TYPICAL, 
                                       ILIBRARY_TYPICAL,
                                       ILIBRARY_ITEM,
                                       ITypical,
                                       IIDSEntity,
                                       ILibraryTypicalInfo,
                                       PELRIMEX.Requirements.R0002,
                                       PELRIMEX.Requirements.R0009,
                                       PELRIMEX.Requirements.R0013,
                                       PELRIMEX.Requirements.R0014,
                                       PELRIMEX.Requirements.R0027,
                                       R_RALMETEC2013_0002,
                                       R_RALMETEC2013_0003,
                                       R_RALMETEC2013_0004,
                                       R_RALMETEC2013_0005,
                                       R_RALMETEC2013_0010,
                                       R_RALMETEC2013_0011,
                                       R_RALMETEC2013_0015,
                                       R_RALMETEC2013_0016,
                                       R_RALMETEC2013_0027,
                                       R_RALMETEC2013_0028,
                                       R_RALMETEC2013_0029,
                                       R_RALMETEC2013_0030,
                                       INotifyPropertyChanged
    {
        /// <summary>
        /// Returned by TypicalType; EntityType returns a different constant taken from
        /// LibraryTypicalServices.
        /// </summary>
        const string CONST_S_MODEL_TYPICAL_TYPE = "Library Typical";

        #region Private members

        private ILibraryTypicalInfo _objLibraryTypicalInfo;
        private IEDITABLE_TYPICAL _objEditableTypicalInfo;
        /// <summary>
        /// Besides holding the number, a non-empty value here is what tells InitializeAttributes
        /// that the fields are already loaded.
        /// </summary>
        private string _sNumber;
        private string _sName;
        private string _sDescription;
        private IThumbnail _objThumbnail;
        /// <summary>
        /// Cache for PreviewImage; the Thumbnail setter refreshes it, but nothing else does.
        /// </summary>
        private BitmapImage _objPreviewImage;
        private ILIBRARY _objLibrary;
        private PELRIMEXProject _objProject;
        /// <summary>
        /// Cache for Items, built once from the project's products.
        /// </summary>
        private ObservableCollection<PELRIMEXProduct> _lstProducts;
        /// <summary>
        /// Cache for ItemsGroup, built once from Items.
        /// </summary>
        private ObservableCollection<PELRIMEXProductGroup> _lstProductsGroup;
        /// <summary>
        /// Cache for LastModificationUTC, created from the project filename on the first read.
        /// </summary>
        private ZlpFileInfo _objProjectFileInfo;

        #endregion Private members

        /// <summary>
        /// Only one of the two sources is set; InitializeAttributes prefers the library info when
        /// both exist.
        /// </summary>
        public ModelLibraryTypical(ILibraryTypicalInfo objInfo, ILIBRARY objLibrary)
        {
            _objLibrary = objLibrary;
            _objLibraryTypicalInfo = objInfo;
        }

        public ModelLibraryTypical(IEDITABLE_TYPICAL objTypical, ILIBRARY objLibrary)
        {
            _objLibrary = objLibrary;
            _objEditableTypicalInfo = objTypical;
        }

        #region IEDITABLE_TYPICAL

        public string Name
        {
            get
            {
                InitializeAttributes();
                return _sName;
            }
            set
            {
                // Reading Name here runs the lazy load before the assignment, so a later first
                // load cannot overwrite the new value; the comparison is case-sensitive.
                if (string.Equals(Name, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                _sName = value;
                FirePropertyChanged("Name");
            }
        }

        public string Number
        {
            get
            {
                InitializeAttributes();
                return _sNumber;
            }
        }

        public string Description
        {
            get
            {
                InitializeAttributes();
                return _sDescription;
            }
            set
            {
                // Unlike Name, a change in letter case alone is ignored here and fires no
                // notification.
                if (string.Equals(Description, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                _sDescription = value;
                FirePropertyChanged("Description");
            }
        }

        public IThumbnail Thumbnail
        {
            get
            {
                InitializeAttributes();
                return _objThumbnail;
            }
            set
            {
                // The fields are loaded first, so the lazy load does not overwrite the new thumbnail.
                InitializeAttributes();
                // A thumbnail that is not a ModelTypicalThumbnail is stored as null.
                _objThumbnail = value as ModelTypicalThumbnail;
                // Reading Thumbnail returns the value just stored, so the preview matches it, or
                // is built from null when the cast failed.
                _objPreviewImage = ServiceTypical.GetThumbnail(Thumbnail);

                FirePropertyChanged("Thumbnail");
                FirePropertyChanged("PreviewImage");
            }
        }
        public BitmapImage PreviewImage
        {
            get
            {
                // A null result from GetThumbnail is not cached, so the lookup runs again on the
                // next read.
                if (null == _objPreviewImage)
                {
                    _objPreviewImage = ServiceTypical.GetThumbnail(Thumbnail);
                }
                return _objPreviewImage;
            }
        }

        public IProject Project
        {
            get
            {
                InitializeAttributes();
                return _objProject;
            }
            set
            {
                // The fields are loaded first, so the lazy load does not overwrite the new project.
                InitializeAttributes();
                // A project that is not a PELRIMEXProject is stored as null, and then
                // LastModificationUTC uses an empty filename.
                _objProject = value as PELRIMEXProject;

                FirePropertyChanged("Project");
            }
        }

        #endregion IEDITABLE_TYPICAL

        #region ILIBRARY_TYPICAL 

        public ILIBRARY Library
        {
            get { return _objLibrary; }
        }

        #endregion ILIBRARY_TYPICAL 

        #region ILIBRARY_ITEM

        public string Identifier
        {
            // Reading Number triggers the lazy load, so Identifier always equals the source's
            // Number.
            get { return Number; }
        }

        public string EntityType
        {
            get { return LibraryTypicalServices.CONST_S_LIBRARY_ITEM_TYPE; }
        }

        public DateTime LastModificationUTC
        {
            get
            {
                if (null == _objProjectFileInfo)
                {
                    string sProjectFilename = string.Empty;
                    // Reading Project loads the fields; the null check after it then uses the
                    // loaded field.
                    if (null != Project && null != _objProject.Filename)
                    {
                        sProjectFilename = _objProject.Filename;
                    }
                    // The file info is cached on first read, so a later change of Filename is not
                    // reflected.
                    _objProjectFileInfo = new ZlpFileInfo(sProjectFilename);
                }
                return _objProjectFileInfo.LastWriteTime.ToUniversalTime();
            }
        }

        #endregion ILIBRARY_ITEM

        #region ITypical

        public ObservableCollection<PELRIMEXProduct> Items
        {
            get
            {
                // Loads the fields first so that _objProject is set before its products are read.
                if (null == _lstProducts)
                {
                    InitializeAttributes();
                    // Built once from the project; later project changes do not refresh this list.
                    _lstProducts = new ObservableCollection<PELRIMEXProduct>(_objProject.GetProducts().ToList());
                }

                return _lstProducts;
            }
        }

        public ObservableCollection<PELRIMEXProductGroup> ItemsGroup
        {
            get
            {
                if (null == _lstProductsGroup)
                {
                    // The fields are loaded before the project is read. Groups are built from
                    // Items and cached after the first read.
                    InitializeAttributes();
                    // Reading Items here also builds and caches the product list if it does not
                    // exist yet.
                    _lstProductsGroup = new ObservableCollection<PELRIMEXProductGroup>(_objProject.GetProductsGroup(Items.ToArray()).ToList());
                }

                return _lstProductsGroup;
            }
        }

        public string ItemsId
        {
            get
            {
                // Example: products with ids "A" and "B" give "A, B, ", which is trimmed to "A,
                // B". With no products, the empty string is returned.
                string sResult = string.Empty;

                foreach (PELRIMEXProduct objProduct in Items)
                {
                    sResult += objProduct.Id + ", ";
                }

                // remove the last ', '
                if (sResult.Length > 2)
                {
                    sResult = sResult.Substring(0, sResult.Length - 2);
                }

                return sResult;
            }
        }

        public string TypicalType
        {
            get { return CONST_S_MODEL_TYPICAL_TYPE; }
        }

        #endregion ITypical

        #region R0002

        public PELRIMEXProject GetPELRIMEXProject()
        {
            // Same lazy load as the Project getter, but this returns the concrete PELRIMEXProject
            // type without a cast.
            InitializeAttributes();
            return _objProject;
        }

        #endregion R0002

        #region NotifyPropertyChangedEventHandler


        protected void FirePropertyChanged(string sPropertyName)
        {
            // With no subscribers, the event is null and nothing is raised.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion NotifyPropertyChangedEventHandler

        #region Private methods

        private void InitializeAttributes()
        {
            // A loaded non-empty Number marks the fields as done; a source whose Number is null or
            // empty is read again on every access.
            if (!string.IsNullOrEmpty(_sNumber))
            {
                return;
            }
            // Once this source is chosen, the editable typical is never read, even if it is also
            // set.
            if (null != _objLibraryTypicalInfo)
            {
                InitializeAttributes(_objLibraryTypicalInfo);
                return;
            }

            // At least one source must be non-null; with neither set, the overload below
            // dereferences null and throws a NullReferenceException.
            InitializeAttributes(_objEditableTypicalInfo);
        }

        private void InitializeAttributes(ILibraryTypicalInfo objInfo)
        {
            // Number is copied first; when it is non-empty, later calls to InitializeAttributes
            // return at once.
            _sNumber = objInfo.Number;
            _sName = objInfo.Name;
            _sDescription = objInfo.Description;
            _objThumbnail = objInfo.Thumbnail;
            // Like the Project setter, any project that is not a PELRIMEXProject becomes null
            // here.
            _objProject = objInfo.Project as PELRIMEXProject;
        }

        private void InitializeAttributes(IEDITABLE_TYPICAL objTypical)
        {
            // Mirrors the info overload field for field, so both sources fill the same fields in
            // the same way.
            _sNumber = objTypical.Number;
            _sName = objTypical.Name;
            _sDescription = objTypical.Description;
            _objThumbnail = objTypical.Thumbnail;
            _objProject = objTypical.Project as PELRIMEXProject;
        }

        #endregion Private methods

        /// <summary>
        /// Raises a change notification for every public property, including ones that load fields
        /// lazily.
        /// </summary>
        public void FireAllPropertiesChanged()
        {
            // GetType() gives the runtime type, so public properties declared in a derived class
            // are included too.
            foreach (PropertyInfo objProperty in GetType().GetProperties())
            {
                FirePropertyChanged(objProperty.Name);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by FirePropertyChanged with the property name, by the Name, Description,
        /// Thumbnail and Project setters and by FireAllPropertiesChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
