/*
 * Serves the user's local typicals and their groups from the core typical services, and looks up
 * library typicals across locations. It also turns thumbnails into frozen WPF images and images
 * back into PNG thumbnails. Every local call goes through the Services property, which fetches the
 * current core services and attaches the private ErrorRecorder the first time it sees each
 * services instance. Refusals that the core reports to that observer end up in LastError, where
 * GetLastLocalTypicalErrorMessage reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Observers;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The user's typicals (core LocalTypicalServices) and the library typicals of the locations,
    /// with their pictures.
    /// </summary>
    public static class ServiceTypical
    {
        /// <summary>
        /// One recorder for the life of the process, attached to each services instance in turn.
        /// </summary>
        private static readonly ErrorRecorder _objErrors = new ErrorRecorder();
        /// <summary>
        /// The services instance the recorder was last attached to.
        /// </summary>
        private static ILocalTypicalServices _objObservedServices;

        private static ILocalTypicalServices Services
        {
            get
            {
                var objServices = ServiceManager.Current.LocalTypicalServices;
                // Compared by reference, so the recorder is attached once per instance and
                // attached again when ServiceManager.Current returns a different one. It stays
                // attached to the earlier instance as well.
                if (objServices != _objObservedServices)
                {
                    objServices.AttachObserver(_objErrors);
                    _objObservedServices = objServices;
                }
                return objServices;
            }
        }

        #region Pictures
        public static BitmapImage GetThumbnail(IThumbnail objThumbnail)
        {
            // A missing or invalid thumbnail gives null, not an exception.
            if (objThumbnail == null || !objThumbnail.IsValid())
            {
                return null;
            }
            // The stream can be disposed right after LoadImage, because that method reads the
            // image fully.
            using (var objStream = objThumbnail.GetNewImageStreamInstance())
            {
                return LoadImage(objStream);
            }
        }

        public static BitmapImage GetThumbnail(byte[] arrImage)
        {
            // Wraps the bytes so they pass the same validity check as any other thumbnail.
            return GetThumbnail(new ModelTypicalThumbnail(arrImage));
        }

        public static BitmapImage GetThumbnail(string sFilename)
        {
            // Reads the whole file; a missing or unreadable file throws.
            return GetThumbnail(File.ReadAllBytes(sFilename));
        }

        /// <summary>
        /// The picture as a typical thumbnail (PNG).
        /// </summary>
        public static ModelTypicalThumbnail GetTypicalThumbnail(BitmapImage objImage)
        {
            if (objImage == null)
            {
                return null;
            }
            // Re-encodes whatever format the image was loaded from as PNG.
            var objEncoder = new PngBitmapEncoder();
            objEncoder.Frames.Add(BitmapFrame.Create(objImage));
            using (var objStream = new MemoryStream())
            {
                objEncoder.Save(objStream);
                return new ModelTypicalThumbnail(objStream.ToArray());
            }
        }

        private static BitmapImage LoadImage(Stream objStream)
        {
            var objImage = new BitmapImage();
            objImage.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image does not depend on the
            // stream after it is closed.
            objImage.CacheOption = BitmapCacheOption.OnLoad;
            objImage.StreamSource = objStream;
            objImage.EndInit();
            // Frozen images are read-only and can be used from threads other than the one that
            // created them.
            objImage.Freeze();
            return objImage;
        }
        #endregion

        #region Local typicals
        public static List<ModelLocalTypicalGroup> GetLocalTypicalGroups()
        {
            var lstGroups = new List<ALocalTypicalGroup>();
            Services.LoadTypicalGroups(lstGroups);
            // Groups that are not ModelLocalTypicalGroup are left out of the result.
            return lstGroups.OfType<ModelLocalTypicalGroup>().ToList();
        }

        public static ModelLocalTypical GetLocalTypical(string sNumber)
        {
            // Null when the core returns nothing or something that is not a ModelLocalTypical.
            return Services.GetTypical(sNumber) as ModelLocalTypical;
        }

        public static ModelLocalTypicalGroup CreateNewLocalTypicalGroup(string sName)
        {
            // A taken name gets a number: "Group", "Group (2)", ...
            string sFreeName = sName;
            // Tries the name as given, then suffixes from 2 upward. If "Group" and "Group (2)"
            // exist, the new group is "Group (3)".
            for (int i = 2; Services.HasTypicalGroup(sFreeName); i++)
            {
                sFreeName = string.Format("{0} ({1})", sName, i);
            }
            // Null when the core returns something that is not a ModelLocalTypicalGroup; any
            // refusal it reported is readable through GetLastLocalTypicalErrorMessage.
            return Services.CreateTypicalGroup(sFreeName) as ModelLocalTypicalGroup;
        }

        public static ModelLocalTypical CreateNewLocalTypical(ModelLocalTypicalGroup objGroup, string sName, string sDescription, IProject objProject, BitmapImage objImage)
        {
            // The image is encoded as a PNG thumbnail first; a null image passes a null thumbnail
            // to the core.
            return Services.CreateTypical(objGroup, sName, sDescription, objProject, GetTypicalThumbnail(objImage)) as ModelLocalTypical;
        }

        /// <summary>
        /// A copy of the typical in the group, under a free name, with a copy of its project (saving
        /// writes the name and number into the project).
        /// </summary>
        public static ModelLocalTypical CreateNewLocalTypical(ModelLocalTypicalGroup objGroup, ModelLocalTypical objTypical)
        {
            string sName = objTypical.Name;
            // The suffixes are built from the original name each time, so a copy of "Desk" becomes
            // "Desk (2)" rather than "Desk (2) (2)".
            for (int i = 2; Services.HasTypical(sName); i++)
            {
                sName = string.Format("{0} ({1})", objTypical.Name, i);
            }
            // The project is cloned, so saving the copy does not rewrite the source's project, and
            // the cast throws if that project is not a PELRIMEXProject. The thumbnail is passed as
            // the same object.
            return Services.CreateTypical(objGroup, sName, objTypical.Description, PELRIMEXProject.Clone((PELRIMEXProject)objTypical.Project), objTypical.Thumbnail) as ModelLocalTypical;
        }

        public static void RemoveLocalTypical(ModelLocalTypical objTypical)
        {
            Services.RemoveLocalTypical(objTypical);
        }

        public static void RemoveLocalTypicalGroup(ModelLocalTypicalGroup objGroup)
        {
            Services.RemoveLocalGroup(objGroup);
        }

        public static void SendToContentController(IEnumerable<ModelLocalTypical> lstTypicals)
        {
            // The typicals are copied into a list of ALocalTypical for the core call.
            Services.SendToContentControllerInbox(lstTypicals.Cast<ALocalTypical>().ToList());
        }

        /// <summary>
        /// What the last refused change of a typical or group was.
        /// </summary>
        public static string GetLastLocalTypicalErrorMessage()
        {
            // Null until the first refusal. It is never cleared, so after a later successful
            // change it still holds the older message.
            return _objErrors.LastError;
        }
        #endregion

        #region Projects
        public static PELRIMEXProject GetProject(ModelLocalTypical objTypical)
        {
            // Null for a null typical or a project of another type.
            return objTypical == null ? null : objTypical.Project as PELRIMEXProject;
        }

        public static PELRIMEXProject GetProject(ModelLibraryTypical objTypical)
        {
            return objTypical == null ? null : objTypical.Project as PELRIMEXProject;
        }

        /// <summary>
        /// The typical of the library, searched in every available location.
        /// </summary>
        public static ModelLibraryTypical GetLibraryTypical(string sNumber, string sLibraryNumber, string sAuthorNumber)
        {
            // Locations are tried in the cache's order, skipping unavailable ones. The first
            // location whose library services return a ModelLibraryTypical wins, and null means no
            // location had it.
            foreach (var objViewLocation in ServiceCache.Locations.Where(objLocation => objLocation.IsAvailable))
            {
                var objTypical = objViewLocation.Location.Manager.LibraryTypicalServices.GetTypical(sNumber, sLibraryNumber, sAuthorNumber) as ModelLibraryTypical;
                if (objTypical != null)
                {
                    return objTypical;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Keeps only the text of the last error; list-change and inbox notices are ignored.
        /// </summary>
        private class ErrorRecorder : ILocalTypicalManagerObserver
        {
            public string LastError { get; private set; }

            public void GroupListChanged() { }
            public void TypicalListChanged(ALocalTypicalGroup objGroup) { }
            public void TypicalSentToInbox(IList<ALocalTypical> lstTypicals) { }
            public void ErrorInvalidNewGroupName(string sName) { LastError = string.Format("The group name \"{0}\" is not valid.", sName); }
            public void ErrorGroupNameAlreadyExists(string sName) { LastError = string.Format("A group named \"{0}\" already exists.", sName); }
            public void ErrorGroupNotEmpty(ALocalTypicalGroup objGroup) { LastError = string.Format("The group \"{0}\" is not empty.", objGroup.Name); }
            /// <summary>
            /// Errors about an existing group or typical reuse the messages for a new name,
            /// description or thumbnail.
            /// </summary>
            public void ErrorInvalidGroupName(ALocalTypicalGroup objGroup, string sName) { ErrorInvalidNewGroupName(sName); }
            public void ErrorInvalidNewTypicalName(string sName) { LastError = string.Format("The typical name \"{0}\" is not valid.", sName); }
            public void ErrorInvalidNewTypicalThumbnail(IThumbnail objThumbnail) { LastError = "The typical has no valid picture."; }
            public void ErrorInvalidNewTypicalDesc(string sDescription) { LastError = "The typical description is too long."; }
            public void ErrorTypicalNameAlreadyExists(string sName) { LastError = string.Format("A typical named \"{0}\" already exists.", sName); }
            public void ErrorInvalidTypicalName(ALocalTypical objTypical, string sName) { ErrorInvalidNewTypicalName(sName); }
            public void ErrorInvalidTypicalDescription(ALocalTypical objTypical, string sDescription) { ErrorInvalidNewTypicalDesc(sDescription); }
            public void ErrorInvalidTypicalThumbnail(ALocalTypical objTypical, IThumbnail objThumbnail) { ErrorInvalidNewTypicalThumbnail(objThumbnail); }
            public void ErrorInvalidTypicalProject(ALocalTypical objTypical, IProject objProject) { LastError = "The typical has no valid project."; }
        }
    }
}
