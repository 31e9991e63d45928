/*
 * Adds change notification to the core's local typical types so views can bind to them. A
 * typical's group change is handed to LocalTypicalServices. Both models can raise a change for
 * every public property at once after a bulk update. The inbox package only passes its values to
 * the base. The thumbnail serves an in-memory image as fresh read-only streams.
 */
using System.ComponentModel;
using System.Reflection;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A typical saved by the user (built by LocalTypicalFactory for the core).
    /// </summary>
    public class ModelLocalTypical : ALocalTypical, INotifyPropertyChanged
    {
        private bool _bIsChecked;

        /// <summary>
        /// Everything is passed to the base; only the checked flag is kept here.
        /// </summary>
        public ModelLocalTypical(ALocalTypicalGroup objGroup, string sNumber, string sName, string sDescription, IThumbnail objThumb, IProject objProject)
            : base(objGroup, sNumber, sName, sDescription, objThumb, objProject)
        {
        }

        /// <summary>
        /// Moving the typical to another group saves both groups.
        /// </summary>
        public new ALocalTypicalGroup Group
        {
            get { return base.Group; }
            set
            {
                // The setter does not assign base.Group itself; the getter shows the new group
                // only if ChangeGroupFromTypical updates it. Because the property is declared with
                // new, this setter runs only through a reference typed as ModelLocalTypical.
                ServiceManager.Current.LocalTypicalServices.ChangeGroupFromTypical(this, value);
                FirePropertyChanged("Group");
            }
        }

        public bool IsChecked
        {
            get { return _bIsChecked; }
            set { _bIsChecked = value; FirePropertyChanged("IsChecked"); }
        }

        public PELRIMEXProject GetPELRIMEXProject()
        {
            // This yields null when the project is of another type, and Items then throws
            // NullReferenceException.
            return Project as PELRIMEXProject;
        }

        /// <summary>
        /// The products of the typical's project.
        /// </summary>
        public System.Collections.Generic.List<PELRIMEXProduct> Items
        {
            get { return GetPELRIMEXProject().Products; }
        }

        public void FireAllPropertiesChanged()
        {
            // Reflection covers every public property of the runtime type, inherited ones
            // included, so bound views re-read all values.
            foreach (PropertyInfo objProperty in GetType().GetProperties())
            {
                FirePropertyChanged(objProperty.Name);
            }
        }

        protected void FirePropertyChanged(string sPropertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot null it.
            var evHandler = PropertyChanged;
            if (evHandler != null)
            {
                evHandler(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// A group of the user's typicals.
    /// </summary>
    public class ModelLocalTypicalGroup : ALocalTypicalGroup, INotifyPropertyChanged
    {
        private bool _bIsEditing;

        public ModelLocalTypicalGroup(string sNumber, string sName) : base(sNumber, sName)
        {
        }

        /// <summary>
        /// True while the group's name is being edited in place.
        /// </summary>
        public bool IsEditing
        {
            get { return _bIsEditing; }
            set
            {
                _bIsEditing = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsEditing"));
            }
        }

        public void FireAllPropertiesChanged()
        {
            var evHandler = PropertyChanged;
            // With no subscribers, this returns before any reflection work.
            if (evHandler == null)
            {
                return;
            }
            foreach (PropertyInfo objProperty in GetType().GetProperties())
            {
                evHandler(this, new PropertyChangedEventArgs(objProperty.Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// A package of typicals sent to the content controller's inbox.
    /// </summary>
    public class ModelTypicalInboxPackage : ATypicalInboxPackage
    {
        public ModelTypicalInboxPackage(string sNumber, string sPath, string sComputer, string sAuthor) : base(sNumber, sPath, sComputer, sAuthor)
        {
        }
    }

    /// <summary>
    /// A typical's picture held in memory (PNG bytes).
    /// </summary>
    public class ModelTypicalThumbnail : IThumbnail
    {
        private readonly byte[] _arrImage;

        public ModelTypicalThumbnail(byte[] arrImage)
        {
            _arrImage = arrImage;
        }

        public System.IO.Stream GetNewImageStreamInstance()
        {
            // The array is wrapped without copying and is not writable. Each call gives its own
            // stream starting at position 0, so callers read independently.
            return new System.IO.MemoryStream(_arrImage, false);
        }

        public bool IsValid()
        {
            // Callers can check this first; a null array would make GetNewImageStreamInstance
            // throw.
            return _arrImage != null && _arrImage.Length > 0;
        }

        public byte[] AsArray()
        {
            // This returns the held array itself, so a caller's changes to it show in later
            // streams.
            return _arrImage;
        }
    }
}
