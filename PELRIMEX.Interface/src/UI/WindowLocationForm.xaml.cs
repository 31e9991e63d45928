/*
 * Dialog for creating a location or editing an existing one, where a location is a name and a
 * folder path held by the location services. The parameterless constructor opens it for a new
 * location. The other constructor fills the fields and keeps the location's number and original
 * values, so that only changed parts are sent on save. SaveLocation validates the input, registers
 * the window as a listener and calls the service. It relies on the listener callbacks both to
 * report problems and to close the dialog with a true result. Message texts come partly from the
 * generated resource class below and partly from fixed strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Shapes;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.Interface.UI.WindowLocationFormData;
using MessageBox = System.Windows.MessageBox;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowLocationForm.xaml
    /// </summary>
    public partial class WindowLocationForm : System.Windows.Window, IAddNewLocationListener, IChangeLocationListener
    {
        /// <summary>
        /// Null for a new location; a value switches SaveLocation from creating to changing.
        /// </summary>
        private String _sNumber;
        private String _sOriginalName;
        private String _sOriginalPath;

        private String CONST_S_MESSAGE_TITLE = "Location";

        public WindowLocationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title and text boxes start with the stored name and path; the originals are kept for
        /// the change checks on save.
        /// </summary>
        public WindowLocationForm(ILOCATION objLocation)
        {
            InitializeComponent();
            this._sNumber = objLocation.Number;
            this._sOriginalName = objLocation.Name;
            this._sOriginalPath = objLocation.Path;
            Title = this._sOriginalName;
            this.txtName.Text = this._sOriginalName;
            this.txtPath.Text = this._sOriginalPath;
        }

        /// <summary>
        /// Each failed check shows a message and returns with the dialog still open, so the user
        /// can correct the input and try again.
        /// </summary>
        private void SaveLocation()
        {
            // check name
            string sName = this.txtName.Text.Trim();
            if (sName.Length == 0)
            {
                MessageBox.Show(this, WindowLocationFormData.WindowLocationFormResources.SavingLocation_InvalidName, WindowLocationFormData.WindowLocationFormResources.SavingLocation_MessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // check path
            string sPath = this.txtPath.Text.Trim();
            if (sPath.Length == 0 || !Directory.Exists(sPath))
            {
                MessageBox.Show(this, WindowLocationFormData.WindowLocationFormResources.SavingLocation_InvalidPath, WindowLocationFormData.WindowLocationFormResources.SavingLocation_MessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // validate path uniqueness
            List<ILOCATION> colLocations = new List<ILOCATION>();
            ServiceManager.Current.LocationServices.LoadLocations(colLocations);
            // Paths are compared after expansion through DirectoryInfo.FullName, which resolves
            // relative parts; e.g. C:\Data\.\Lib and C:\Data\Lib match. The string comparison
            // itself is case-sensitive, so C:\data\lib does not match C:\Data\Lib.
            ILOCATION objLocation = colLocations.FirstOrDefault(objItem => new DirectoryInfo(objItem.Path).FullName.Equals(new DirectoryInfo(sPath).FullName));

            // validate duplicate path 
            if (objLocation != null)
            {
                // A matching path is accepted only when it belongs to the location being edited,
                // identified by number ignoring case; a new location may never reuse an existing
                // path.
                if (this._sNumber == null || !objLocation.Number.Equals(this._sNumber, StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageBox.Show(this, WindowLocationFormData.WindowLocationFormResources.SavingLocation_DuplicatePath, WindowLocationFormData.WindowLocationFormResources.SavingLocation_MessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            try
            {
                // Listeners are registered only around the service calls, so the callbacks below,
                // which show messages and close the dialog, act only on this save.
                ServiceManager.Current.LocationServices.AddListener((IAddNewLocationListener)this);
                ServiceManager.Current.LocationServices.AddListener((IChangeLocationListener)this);
                if (this._sNumber == null)
                { ServiceManager.Current.LocationServices.SaveNewLocation(sName, sPath, LocationAccess.Read); }
                else
                {
                    // Name and path are changed separately and only when they differ from the
                    // originals; if neither changed, no call is made and the dialog stays open.
                    if (!this._sOriginalName.Equals(sName))
                    { 
                        ServiceManager.Current.LocationServices.ChangeName(this._sNumber, sName); 
                    }
                    // The path change uses the same FullName comparison as the duplicate check.
                    if (!new DirectoryInfo(this._sOriginalPath).FullName.Equals(new DirectoryInfo(sPath).FullName))
                    { 
                        ServiceManager.Current.LocationServices.ChangePath(this._sNumber, sPath); 
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged and shown with its message, leaving the dialog open.
                ServiceLogger.LogMessage(String.Format("*** ERROR while saving a location. See details below."));
                ServiceLogger.LogError(ex);

                MessageBox.Show(this, String.Format(WindowLocationFormResources.SavingLocation_UnkownError_Message, ex.Message), WindowLocationFormResources.SavingLocation_UnkownError_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                // Removed in finally so the window stops receiving service events even after an
                // exception.
                ServiceManager.Current.LocationServices.RemoveListener((IAddNewLocationListener)this);
                ServiceManager.Current.LocationServices.RemoveListener((IChangeLocationListener)this);
            }
        }

        /// <summary>
        /// The browser starts at the current path only when it names an existing folder; the text
        /// box changes only if the user confirms with OK.
        /// </summary>
        private void ChangePath()
        {
            FolderBrowserDialogEx dlgEx = new FolderBrowserDialogEx();
            dlgEx.Description = WindowLocationFormData.WindowLocationFormResources.BrowsingLocationPath_DialogTitle;

            String sPath = this.txtPath.Text.Trim();
            if (sPath.Length > 0 && Directory.Exists(sPath))
            { dlgEx.SelectedPath = sPath; }

            DialogResult objResult = dlgEx.ShowDialog();
            if (objResult == System.Windows.Forms.DialogResult.OK)
            {
                this.txtPath.Text = dlgEx.SelectedPath;
            }
        }

        /// <summary>
        /// Lets the borderless window be dragged by its title area.
        /// </summary>
        private void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            ChangePath();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            SaveLocation();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window with a false result.
            DialogResult = false;
        }

        /// <summary>
        /// Listener callbacks raised by the location services during SaveLocation; the error
        /// callbacks only show a message and leave the dialog open.
        /// </summary>
        public void NameAlreadyExists()
        {
            MessageBox.Show("The location name already exists. Please enter a new one", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void PathAlreadyExists()
        {
            MessageBox.Show("Path already exists", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void PathNotFound()
        {
            MessageBox.Show("Path not found", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void PathInnaccessibleToRead()
        {
            MessageBox.Show("Can't read from path", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void PathInnaccessibleToWrite()
        {
            MessageBox.Show("Can't write to path", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void LocationSaved(ILOCATION objLocation)
        {
            MessageBox.Show("The new location was successfully saved", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Setting DialogResult closes the dialog; the null check keeps a later success
            // callback in the same save from setting it again.
            if (DialogResult == null)
            { DialogResult = true; }

        }

        public void LocationDoesntExists()
        {
            MessageBox.Show("The location does not exist. Please enter a new one", CONST_S_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Closes without a message on a successful name or path change, with the same guard
        /// against a repeated callback.
        /// </summary>
        public void LocationChanged(ILOCATION objLocation)
        {
            if (DialogResult == null)
            { DialogResult = true; }
        }
    }

}

namespace PELRIMEX.Interface.UI.WindowLocationFormData 
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WindowLocationFormResources {
        
        /// <summary>
        /// Created on first access to ResourceManager and reused afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// When null, lookups use the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WindowLocationFormResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built from the embedded resource named after this class, found in this class's
                // assembly.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PELRIMEX.Interface.UI.WindowLocationFormData.WindowLocationFormResources", typeof(WindowLocationFormResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting Culture changes every property below, since each passes it to GetString.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property looks up its string by key on every read; GetString returns null when the
        /// key is missing.
        /// </summary>
        internal static string BrowsingLocationPath_DialogTitle {
            get {
                return ResourceManager.GetString("BrowsingLocationPath_DialogTitle", resourceCulture);
            }
        }
        
        internal static string SavingLocation_DuplicatePath {
            get {
                return ResourceManager.GetString("SavingLocation_DuplicatePath", resourceCulture);
            }
        }
        
        internal static string SavingLocation_InvalidName {
            get {
                return ResourceManager.GetString("SavingLocation_InvalidName", resourceCulture);
            }
        }
        
        internal static string SavingLocation_InvalidPath {
            get {
                return ResourceManager.GetString("SavingLocation_InvalidPath", resourceCulture);
            }
        }
        
        internal static string SavingLocation_MessageTitle {
            get {
                return ResourceManager.GetString("SavingLocation_MessageTitle", resourceCulture);
            }
        }
        
        internal static string SavingLocation_UnkownError_Message {
            get {
                return ResourceManager.GetString("SavingLocation_UnkownError_Message", resourceCulture);
            }
        }
        
        internal static string SavingLocation_UnkownError_Title {
            get {
                return ResourceManager.GetString("SavingLocation_UnkownError_Title", resourceCulture);
            }
        }
    }
}
