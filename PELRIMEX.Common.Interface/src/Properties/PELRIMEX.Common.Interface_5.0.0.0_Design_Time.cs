/*
 * Gives the assembly typed access to its embedded resources, to data exchanged with remote
 * services, and to service proxies. Resources builds one ResourceManager over the assembly's
 * embedded resource set on first use. Each of its properties then fetches a named string or bitmap
 * through that manager, using whatever culture was last assigned to Culture. Three serializable
 * data contracts carry service data and raise PropertyChanged when a setter stores a different
 * value. Two client classes pass each call unchanged to a WCF channel typed by a service interface
 * and return the contract objects to the caller. Settings exposes one synchronized
 * application-settings instance through Default.
 */
namespace PELRIMEX.Common.Interface.Properties {
    using System;
    
    
    /// <summary>
    /// Static accessors over the embedded resource set named in the ResourceManager constructor.
    /// Every lookup goes through ResourceManager and resourceCulture. Adding a resource therefore
    /// means adding both the resource entry and a property here with the identical key string. A
    /// mismatched key makes the getter return null instead of failing.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        /// <summary>
        /// Cached manager, null until ResourceManager is first read; every property in the class
        /// shares it.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every lookup. While it stays null, ResourceManager resolves against
        /// the current thread's UI culture. Only the Culture setter changes it.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and empty. Every member of Resources is static, so an
        /// instance carries no state, and code outside the assembly cannot create one.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        /// EditorBrowsable Advanced hides this from default member listings in the editor but does
        /// not restrict access.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built only while the field is still null; later reads reuse the
                // cached one.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the full name of the resources embedded in this
                    // assembly. If it does not, every property below throws
                    // MissingManifestResourceException, because no resource set can be found.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PELRIMEX.Common.Interface.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                // Callers may use the returned manager directly to look up keys that have no
                // property here.
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Setting this affects all later lookups from any thread, because the value lives in a
        /// static field rather than per thread or per call.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // Any CultureInfo or null is accepted. A culture without its own resources falls
                // back along its parent chain to the neutral resources, and null returns to
                // following the thread's UI culture.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each string property performs a fresh lookup on every read, using a key equal to the
        /// property name, and caches no result. A change to Culture therefore takes effect on the
        /// next read. A key missing from an existing resource set yields null.
        /// </summary>
        public static string DialogFavoritesLimitReached_Message {
            get {
                return ResourceManager.GetString("DialogFavoritesLimitReached_Message", resourceCulture);
            }
        }
        
        public static string DialogFavoritesLimitReached_Title {
            get {
                return ResourceManager.GetString("DialogFavoritesLimitReached_Title", resourceCulture);
            }
        }

        public static string FavoriteProductGroup_DefaultName {
            get {
                return ResourceManager.GetString("FavoriteProductGroup_DefaultName", resourceCulture);
            }
        }
        
        public static string FavoriteTypicalGroup_DefaultName {
            get {
                return ResourceManager.GetString("FavoriteTypicalGroup_DefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The stored text is returned exactly as it is; nothing here escapes or transforms it.
        /// </summary>
        public static string htmlUpgradeToProOffline {
            get {
                return ResourceManager.GetString("htmlUpgradeToProOffline", resourceCulture);
            }
        }

        /// <summary>
        /// The three ItemsFormatConverter entries are separate keys for none, one and many. Values
        /// whose key contains Format are returned raw, because nothing here substitutes arguments.
        /// A caller that formats them must supply the arguments the stored text expects.
        /// </summary>
        public static string ItemsFormatConverter_ManyItemsTextFormat {
            get {
                return ResourceManager.GetString("ItemsFormatConverter_ManyItemsTextFormat", resourceCulture);
            }
        }
        
        public static string ItemsFormatConverter_NoItemsText {
            get {
                return ResourceManager.GetString("ItemsFormatConverter_NoItemsText", resourceCulture);
            }
        }
        
        public static string ItemsFormatConverter_OneItemText {
            get {
                return ResourceManager.GetString("ItemsFormatConverter_OneItemText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Message and matching Title entries are independent lookups. A caller that shows both
        /// should read them with the same Culture in effect, so that one dialog does not mix
        /// languages.
        /// </summary>
        public static string LibraryDownloader_AccessDenied {
            get {
                return ResourceManager.GetString("LibraryDownloader_AccessDenied", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_AccessDeniedTitle {
            get {
                return ResourceManager.GetString("LibraryDownloader_AccessDeniedTitle", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_ErrorGettingProductMajorMinor {
            get {
                return ResourceManager.GetString("LibraryDownloader_ErrorGettingProductMajorMinor", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_ErrorGettingProductMajorMinorTitle {
            get {
                return ResourceManager.GetString("LibraryDownloader_ErrorGettingProductMajorMinorTitle", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_ModuleFileDownloadFailed {
            get {
                return ResourceManager.GetString("LibraryDownloader_ModuleFileDownloadFailed", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_ModuleFileDownloadFailedTitle {
            get {
                return ResourceManager.GetString("LibraryDownloader_ModuleFileDownloadFailedTitle", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_PricesAccessDenied {
            get {
                return ResourceManager.GetString("LibraryDownloader_PricesAccessDenied", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_RestartNeeded {
            get {
                return ResourceManager.GetString("LibraryDownloader_RestartNeeded", resourceCulture);
            }
        }
        
        public static string LibraryDownloader_RestartNeededTitle {
            get {
                return ResourceManager.GetString("LibraryDownloader_RestartNeededTitle", resourceCulture);
            }
        }

        public static string LocalTypicalGroup_DefaultName {
            get {
                return ResourceManager.GetString("LocalTypicalGroup_DefaultName", resourceCulture);
            }
        }
        
        public static string ModelLibraryTypicalItem_MainPrefix {
            get {
                return ResourceManager.GetString("ModelLibraryTypicalItem_MainPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned unformatted like the other Format entries; the caller fills in any values.
        /// </summary>
        public static string ModelLocation_UnavailableLocationFormat {
            get {
                return ResourceManager.GetString("ModelLocation_UnavailableLocationFormat", resourceCulture);
            }
        }
        
        public static string ModelOfflineProduct_DownloadingGraphic {
            get {
                return ResourceManager.GetString("ModelOfflineProduct_DownloadingGraphic", resourceCulture);
            }
        }
        
        public static string ModelOfflineProduct_GraphicTypeTypical {
            get {
                return ResourceManager.GetString("ModelOfflineProduct_GraphicTypeTypical", resourceCulture);
            }
        }
        
        public static string ModelOfflineProduct_ProductNotFoundError {
            get {
                return ResourceManager.GetString("ModelOfflineProduct_ProductNotFoundError", resourceCulture);
            }
        }
        
        public static string ModelOfflineProduct_ProductNotFoundErrorTitle {
            get {
                return ResourceManager.GetString("ModelOfflineProduct_ProductNotFoundErrorTitle", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_InstallFailed {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_InstallFailed", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_InstallFailed_Title {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_InstallFailed_Title", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_LocationReadOnlyMessageFormat {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_LocationReadOnlyMessageFormat", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_LocationReadOnlyTitle {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_LocationReadOnlyTitle", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_LocationUnavailableMessageFormat {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_LocationUnavailableMessageFormat", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_LocationUnavailableTitle {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_LocationUnavailableTitle", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_NotPermittedToInstallLibrary {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_NotPermittedToInstallLibrary", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_NotPermittedToInstallLibraryTitle {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_NotPermittedToInstallLibraryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Status entries are independent keys. Nothing here enforces the order of the steps
        /// they name; each getter simply reads its own key.
        /// </summary>
        public static string ModelOnlineLibrary_Status_DecompressFailed {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_DecompressFailed", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_DecompressingFormat {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_DecompressingFormat", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_DownloadFailed {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_DownloadFailed", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_DownloadingFormat {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_DownloadingFormat", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_Installed {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_Installed", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_ReadyToInstall {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_ReadyToInstall", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_StartingDecompress {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_StartingDecompress", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_StartingInstall {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_StartingInstall", resourceCulture);
            }
        }
        
        public static string ModelOnlineLibrary_Status_Verifying {
            get {
                return ResourceManager.GetString("ModelOnlineLibrary_Status_Verifying", resourceCulture);
            }
        }
        
        public static string ModelOnlineProduct_Done {
            get {
                return ResourceManager.GetString("ModelOnlineProduct_Done", resourceCulture);
            }
        }
        
        public static string ModelOnlineProduct_DownloadingGraphic {
            get {
                return ResourceManager.GetString("ModelOnlineProduct_DownloadingGraphic", resourceCulture);
            }
        }
        
        public static string ModelOnlineProduct_InstallingLibrary {
            get {
                return ResourceManager.GetString("ModelOnlineProduct_InstallingLibrary", resourceCulture);
            }
        }
        
        public static string ModelOnlineProduct_ProductNotFoundError {
            get {
                return ResourceManager.GetString("ModelOnlineProduct_ProductNotFoundError", resourceCulture);
            }
        }
        
        public static string ModelOnlineProduct_ProductNotFoundErrorTitle {
            get {
                return ResourceManager.GetString("ModelOnlineProduct_ProductNotFoundErrorTitle", resourceCulture);
            }
        }
        
        public static string ModelProductNoGraphicType {
            get {
                return ResourceManager.GetString("ModelProductNoGraphicType", resourceCulture);
            }
        }
        
        public static string ModuleUpdater_RestartNeeded {
            get {
                return ResourceManager.GetString("ModuleUpdater_RestartNeeded", resourceCulture);
            }
        }
        
        public static string ModuleUpdater_RestartNeededTitle {
            get {
                return ResourceManager.GetString("ModuleUpdater_RestartNeededTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Short key names such as this one use the same lookup, so the key string must stay
        /// exactly in step with the resource entry.
        /// </summary>
        public static string msgProgressStep {
            get {
                return ResourceManager.GetString("msgProgressStep", resourceCulture);
            }
        }
        
        public static string msgTitle {
            get {
                return ResourceManager.GetString("msgTitle", resourceCulture);
            }
        }

        public static string msgUpgradeProWebBrowserError {
            get {
                return ResourceManager.GetString("msgUpgradeProWebBrowserError", resourceCulture);
            }
        }
        
        public static string msgUpgradeProWebBrowserErrorCaption {
            get {
                return ResourceManager.GetString("msgUpgradeProWebBrowserErrorCaption", resourceCulture);
            }
        }
        
        public static string msgUpgradeProWhySeeingThis {
            get {
                return ResourceManager.GetString("msgUpgradeProWhySeeingThis", resourceCulture);
            }
        }
        
        public static string msgUpgradeProWhySeeingThisCaption {
            get {
                return ResourceManager.GetString("msgUpgradeProWhySeeingThisCaption", resourceCulture);
            }
        }
        
        public static string ProductDownloader_AccessDenied {
            get {
                return ResourceManager.GetString("ProductDownloader_AccessDenied", resourceCulture);
            }
        }
        
        public static string ProductDownloader_AccessDeniedTitle {
            get {
                return ResourceManager.GetString("ProductDownloader_AccessDeniedTitle", resourceCulture);
            }
        }

        public static string SearchFieldControl_IndexingText {
            get {
                return ResourceManager.GetString("SearchFieldControl_IndexingText", resourceCulture);
            }
        }

        public static string ServiceCache_MainLocationNotFound {
            get {
                return ResourceManager.GetString("ServiceCache_MainLocationNotFound", resourceCulture);
            }
        }
        
        public static string ServiceUpdater_LibrariesUpdateAvailable {
            get {
                return ResourceManager.GetString("ServiceUpdater_LibrariesUpdateAvailable", resourceCulture);
            }
        }
        
        public static string ServiceUpdater_LibrariesUpdateAvailableTitle {
            get {
                return ResourceManager.GetString("ServiceUpdater_LibrariesUpdateAvailableTitle", resourceCulture);
            }
        }
        
        public static string txtUpgradeToProLink {
            get {
                return ResourceManager.GetString("txtUpgradeToProLink", resourceCulture);
            }
        }
        
        public static string txtUpgradeToProTitle {
            get {
                return ResourceManager.GetString("txtUpgradeToProTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last text accessor; the properties after it return images.
        /// </summary>
        public static string UpdateLibrariesWindow_AllAuthors {
            get {
                return ResourceManager.GetString("UpdateLibrariesWindow_AllAuthors", resourceCulture);
            }
        }

        /// <summary>
        /// Bitmap getters call GetObject and then cast the result. A missing key yields null, which
        /// passes through the cast. A resource of another type raises InvalidCastException at the
        /// cast.
        /// </summary>
        public static System.Drawing.Bitmap DefaultTypicalPreview {
            get {
                object obj = ResourceManager.GetObject("DefaultTypicalPreview", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Same lookup-and-cast pattern as DefaultTypicalPreview, with its own key.
        /// </summary>
        public static System.Drawing.Bitmap imgProductOnlineDefault {
            get {
                object obj = ResourceManager.GetObject("imgProductOnlineDefault", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Same lookup-and-cast pattern, keyed by the short name Wait.
        /// </summary>
        public static System.Drawing.Bitmap Wait {
            get {
                object obj = ResourceManager.GetObject("Wait", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

namespace PELRIMEX.Common.Interface.PELRIMEXAuthorService {
    /// <summary>
    /// Serializable message with a platform name and a visibility flag, returned by
    /// AuthorServiceClient.GetAuthorVisibility. The DataContract name and namespace must match what
    /// the service sends, or the serializer cannot map incoming members. Changing them breaks
    /// deserialization even though the class still compiles.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ContentPlatformVisibility", Namespace="http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices.Enti" +
        "ties")]
    [global::System.SerializableAttribute()]
    public class ContentPlatformVisibility : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// ExtensionDataObject keeps members this side does not recognize, so they survive a round
        /// trip. NonSerialized keeps it out of the binary formatting path that Serializable
        /// enables.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// OptionalField lets the binary formatter accept data that lacks this field. The field
        /// then stays at its default: null for strings, false for bools.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PlatformField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool VisibleField;
        
        /// <summary>
        /// Backing delegate for PropertyChanged. It is changed only through the compare-exchange
        /// loops in the event accessors.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_pri;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// DataMember sits on the property, so deserialization writes through this setter. No
        /// handlers can be attached to the new object yet, so no event fires then.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Platform {
            get {
                return this.PlatformField;
            }
            set {
                // Strings are compared by reference. Assigning an equal string held in a different
                // instance still counts as a change and raises the event; assigning the same
                // instance does nothing.
                if ((object.ReferenceEquals(this.PlatformField, value) != true)) {
                    this.PlatformField = value;
                    this.RaisePropertyChanged("Platform");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Visible {
            get {
                return this.VisibleField;
            }
            set {
                // Value comparison: assigning true twice raises PropertyChanged only the first
                // time.
                if ((this.VisibleField.Equals(value) != true)) {
                    this.VisibleField = value;
                    this.RaisePropertyChanged("Visible");
                }
            }
        }
        
        /// <summary>
        /// Custom add and remove accessors replace the default event storage so that subscribing
        /// and unsubscribing need no lock.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_local = this.PropertyChanged_pri;
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_prev;
                do {
                    PropertyChanged_prev = PropertyChanged_local;
                    // Combine builds a new delegate. The field is not modified until the exchange
                    // below succeeds.
                    global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_next = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(PropertyChanged_prev, value)));
                    // CompareExchange writes next only if the field still holds prev, and it
                    // returns whatever it found. If another thread swapped in a different delegate
                    // in between, the loop retries from that newer value.
                    PropertyChanged_local = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged_pri, PropertyChanged_next, PropertyChanged_prev);
                }
                while ((object.ReferenceEquals(PropertyChanged_prev, PropertyChanged_local) != true));
            }
            remove {
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_local = this.PropertyChanged_pri;
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_prev;
                do {
                    PropertyChanged_prev = PropertyChanged_local;
                    // Remove drops the last matching occurrence of value. Removing a handler that
                    // was never added leaves the delegate unchanged, so the exchange writes back
                    // the same value and the loop ends.
                    global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_next = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(PropertyChanged_prev, value)));
                    PropertyChanged_local = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged_pri, PropertyChanged_next, PropertyChanged_prev);
                }
                while ((object.ReferenceEquals(PropertyChanged_prev, PropertyChanged_local) != true));
            }
        }
        
        /// <summary>
        /// The field is copied to a local before the test. A concurrent removal of the last handler
        /// between the null check and the call therefore cannot cause a NullReferenceException. A
        /// handler removed during the call may still run once.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged_pri;
            if ((propertyChanged != null)) {
                // Handlers run synchronously on the thread that called the setter. An exception
                // from one handler stops the later ones and propagates out of the setter.
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace PELRIMEX.Common.Interface.PELRIMEXAuthorService {
    
    
    /// <summary>
    /// Proxy for the author service. ClientBase builds the channel, and every method passes its
    /// arguments unchanged to the matching operation on that channel. Communication errors and
    /// service faults surface as exceptions from these calls, because nothing here catches them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AuthorServiceClient : global::System.ServiceModel.ClientBase<IAuthorService>, IAuthorService {
        
        /// <summary>
        /// Uses the single endpoint configured for IAuthorService in the application configuration.
        /// Construction fails when there is no such endpoint or more than one.
        /// </summary>
        public AuthorServiceClient() {
        }
        
        public AuthorServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// The remoteAddress string overrides the address of the named endpoint configuration,
        /// which still supplies the binding.
        /// </summary>
        public AuthorServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthorServiceClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the channel entirely from code, with no configuration lookup.
        /// </summary>
        public AuthorServiceClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// The first call through Channel opens it if it is not yet open. Later calls reuse the
        /// channel until the client is closed or the channel faults.
        /// </summary>
        public string GetModuleFileVersion(string sAuthorNumber, string sMajorMinorBase, int iPlatformID) {
            return base.Channel.GetModuleFileVersion(sAuthorNumber, sMajorMinorBase, iPlatformID);
        }
        
        public string GetModuleFileName(string sAuthorNumber, string sMajorMinorBase, int iPlatformID) {
            return base.Channel.GetModuleFileName(sAuthorNumber, sMajorMinorBase, iPlatformID);
        }
        
        /// <summary>
        /// bHide is passed through as given. This class does not relate it to the Visible flag of
        /// ContentPlatformVisibility.
        /// </summary>
        public void SetAuthorVisibility(string sAuthorNumber, PlatformType objPlatformType, bool bHide) {
            base.Channel.SetAuthorVisibility(sAuthorNumber, objPlatformType, bHide);
        }
        
        /// <summary>
        /// Members the service leaves out arrive at their defaults, and members this side does not
        /// know land in ExtensionData.
        /// </summary>
        public ContentPlatformVisibility GetAuthorVisibility(string sAuthorNumber, PlatformType objPlatformType) {
            return base.Channel.GetAuthorVisibility(sAuthorNumber, objPlatformType);
        }
    }
}

namespace PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService {
    /// <summary>
    /// Outcome of a logging request: a Success flag, a ResultCode and a ResultMessage. The client
    /// methods return it as received, so callers decide how to react when Success is false.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="DownloadRequestResult", Namespace="http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    [global::System.SerializableAttribute()]
    public class DownloadRequestResult : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds unrecognized members for round trips, as in the other contracts.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResultCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResultMessageField;
        
        /// <summary>
        /// Stays false when the reply omits this member, so such a reply reads as a failure.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SuccessField;
        
        private global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_pri;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ResultCode {
            get {
                return this.ResultCodeField;
            }
            set {
                // Reference comparison as in the other contracts: a new string instance with equal
                // text still raises ResultCode.
                if ((object.ReferenceEquals(this.ResultCodeField, value) != true)) {
                    this.ResultCodeField = value;
                    this.RaisePropertyChanged("ResultCode");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ResultMessage {
            get {
                return this.ResultMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.ResultMessageField, value) != true)) {
                    this.ResultMessageField = value;
                    this.RaisePropertyChanged("ResultMessage");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Success {
            get {
                return this.SuccessField;
            }
            set {
                if ((this.SuccessField.Equals(value) != true)) {
                    this.SuccessField = value;
                    this.RaisePropertyChanged("Success");
                }
            }
        }
        
        /// <summary>
        /// Same lock-free subscription loop as the other contracts; the handlers live in
        /// PropertyChanged_pri.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_local = this.PropertyChanged_pri;
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_prev;
                do {
                    PropertyChanged_prev = PropertyChanged_local;
                    global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_next = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(PropertyChanged_prev, value)));
                    PropertyChanged_local = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged_pri, PropertyChanged_next, PropertyChanged_prev);
                }
                while ((object.ReferenceEquals(PropertyChanged_prev, PropertyChanged_local) != true));
            }
            remove {
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_local = this.PropertyChanged_pri;
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_prev;
                do {
                    PropertyChanged_prev = PropertyChanged_local;
                    global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_next = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(PropertyChanged_prev, value)));
                    PropertyChanged_local = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged_pri, PropertyChanged_next, PropertyChanged_prev);
                }
                while ((object.ReferenceEquals(PropertyChanged_prev, PropertyChanged_local) != true));
            }
        }
        
        /// <summary>
        /// Reads the handler field once into a local, so the null test and the call use the same
        /// delegate.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged_pri;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService {
    /// <summary>
    /// Proxy whose four methods forward a service key, a session key and identifiers to the
    /// download-logging service. Each returns the service's DownloadRequestResult untouched.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DownloadLibraryServiceClient : global::System.ServiceModel.ClientBase<IDownloadLibraryService>, IDownloadLibraryService {
        
        /// <summary>
        /// Relies on exactly one endpoint for IDownloadLibraryService in the configuration, like
        /// the parameterless author client.
        /// </summary>
        public DownloadLibraryServiceClient() {
        }
        
        public DownloadLibraryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DownloadLibraryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DownloadLibraryServiceClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DownloadLibraryServiceClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Keys and numbers travel as plain strings. Nothing here validates or trims them, so null
        /// or empty values reach the service unchanged.
        /// </summary>
        public DownloadRequestResult LogDownloadLibrary(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber) {
            return base.Channel.LogDownloadLibrary(sServiceKey, sSessionKey, sAuthorNumber, sLibraryNumber);
        }
        
        public DownloadRequestResult LogDownloadLibraryPrices(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber) {
            return base.Channel.LogDownloadLibraryPrices(sServiceKey, sSessionKey, sAuthorNumber, sLibraryNumber);
        }
        
        /// <summary>
        /// Takes no library number, unlike the other three calls.
        /// </summary>
        public DownloadRequestResult LogDownloadAuthorTextures(string sServiceKey, string sSessionKey, string sAuthorNumber) {
            return base.Channel.LogDownloadAuthorTextures(sServiceKey, sSessionKey, sAuthorNumber);
        }
        
        /// <summary>
        /// Adds a part number and a graphic filename to the library identifiers.
        /// </summary>
        public DownloadRequestResult LogDownloadLibraryProduct(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber, string sPartNumber, string sGraphicFilename) {
            return base.Channel.LogDownloadLibraryProduct(sServiceKey, sSessionKey, sAuthorNumber, sLibraryNumber, sPartNumber, sGraphicFilename);
        }
    }
}

namespace PELRIMEX.Common.Interface.PELRIMEXLibraryService {
    /// <summary>
    /// Author record with a name, a number and two library counts. The counts are plain ints;
    /// nothing here checks or keeps any relation between them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ContentCommunityAuthor", Namespace="http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    [global::System.SerializableAttribute()]
    public class ContentCommunityAuthor : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LibraryCountField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumberField;
        
        /// <summary>
        /// Defaults to zero when the incoming data omits it, just as LibraryCount does.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PrivateLibraryCountField;
        
        /// <summary>
        /// Handler list for this instance only; each object keeps and notifies its own subscribers.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_pri;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int LibraryCount {
            get {
                return this.LibraryCountField;
            }
            set {
                // Value comparison, so assigning the same count does not raise PropertyChanged.
                if ((this.LibraryCountField.Equals(value) != true)) {
                    this.LibraryCountField = value;
                    this.RaisePropertyChanged("LibraryCount");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Number {
            get {
                return this.NumberField;
            }
            set {
                if ((object.ReferenceEquals(this.NumberField, value) != true)) {
                    this.NumberField = value;
                    this.RaisePropertyChanged("Number");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int PrivateLibraryCount {
            get {
                return this.PrivateLibraryCountField;
            }
            set {
                if ((this.PrivateLibraryCountField.Equals(value) != true)) {
                    this.PrivateLibraryCountField = value;
                    this.RaisePropertyChanged("PrivateLibraryCount");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_local = this.PropertyChanged_pri;
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_prev;
                do {
                    PropertyChanged_prev = PropertyChanged_local;
                    global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_next = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(PropertyChanged_prev, value)));
                    PropertyChanged_local = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged_pri, PropertyChanged_next, PropertyChanged_prev);
                }
                while ((object.ReferenceEquals(PropertyChanged_prev, PropertyChanged_local) != true));
            }
            remove {
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_local = this.PropertyChanged_pri;
                global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_prev;
                do {
                    PropertyChanged_prev = PropertyChanged_local;
                    global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged_next = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(PropertyChanged_prev, value)));
                    PropertyChanged_local = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged_pri, PropertyChanged_next, PropertyChanged_prev);
                }
                while ((object.ReferenceEquals(PropertyChanged_prev, PropertyChanged_local) != true));
            }
        }
        
        /// <summary>
        /// Same copy-then-invoke pattern as the other contracts; handlers run on the setter's
        /// thread.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged_pri;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace PELRIMEX.Common.Interface.Properties {
    
    
    /// <summary>
    /// Application settings class that declares no settings of its own here; loading and saving
    /// come from ApplicationSettingsBase.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "1" +
        "1.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// Synchronized wraps the instance so that access to its settings is serialized across
        /// threads. The static initializer runs once, so every caller of Default shares this single
        /// wrapper.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Returns the shared synchronized instance; there is no other way to reach a Settings
        /// object from outside.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
