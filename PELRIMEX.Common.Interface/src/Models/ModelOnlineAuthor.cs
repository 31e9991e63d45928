/*
 * Represents a catalogue-server author, built from a server record, from an installed IAUTHOR, or
 * from a number and name alone. LoadLibraries fetches the author's libraries from the server on
 * the calling thread, then replaces the bound collection through ServiceMain.Invoke.
 * ModelOnlineLibrary raises and lowers an install counter that drives HasLibrariesInstalling.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// An author of the catalogue server, with its picture and the libraries the server offers.
    /// </summary>
    public class ModelOnlineAuthor : AModelAncestor, IModelThumbnailAncestor
    {
        /// <summary>
        /// Each author keeps one thumbnail object for its whole life.
        /// </summary>
        private readonly ModelOnlineAuthorThumbnail _objThumbnail = new ModelOnlineAuthorThumbnail();
        private int _iLibrariesInstalling;

        public ModelOnlineAuthor(ContentCommunityAuthor objAuthor) : this(objAuthor.Number, objAuthor.Name)
        {
            // Only this constructor sets Author; only the IAUTHOR constructor sets
            // ManufacturerCode. The other remains null.
            Author = objAuthor;
        }

        public ModelOnlineAuthor(IAUTHOR objAuthor) : this(objAuthor.Number, objAuthor.Name)
        {
            ManufacturerCode = objAuthor.ManufacturerCode;
        }

        public ModelOnlineAuthor(string sNumber, string sName)
        {
            Number = sNumber;
            Name = sName;
            Libraries = new ObservableCollection<ContentCommunityLibrary>();
        }

        public ContentCommunityAuthor Author { get; private set; }
        public string Number { get; private set; }
        public string Name { get; private set; }
        public string ManufacturerCode { get; private set; }
        public ObservableCollection<ContentCommunityLibrary> Libraries { get; private set; }

        public string AuthorThumbnailUrl
        {
            // The number is escaped for use in a URL, e.g. number "A B" gives
            // "Thumbnails/A%20B.png" after the base address.
            get { return string.Format("{0}Thumbnails/{1}.png", ServiceWeb.BaseAddress, Uri.EscapeDataString(Number)); }
        }

        public string ThumbnailUrl { get { return AuthorThumbnailUrl; } }
        public AModelOnlineThumbnail Thumbnail { get { return _objThumbnail; } }

        /// <summary>
        /// Reads the author's libraries from the catalogue server.
        /// </summary>
        public void LoadLibraries()
        {
            // A null reply becomes an empty array, so the list is then cleared rather than left
            // stale.
            var arrLibraries = ServiceWeb.Call<ILibraryService, ContentCommunityLibrary[]>("LibraryService", s => s.GetLibraries(Number)) ?? new ContentCommunityLibrary[0];
            ServiceMain.Invoke(new VoidDelegate(() =>
            {
                // Clearing before adding makes each load replace the previous list instead of
                // appending to it.
                Libraries.Clear();
                foreach (var objLibrary in arrLibraries)
                    Libraries.Add(objLibrary);
            }));
        }

        /// <summary>
        /// True while one of the author's libraries is being installed (between BeginLibraryInstall and EndLibraryInstall).
        /// </summary>
        public bool HasLibrariesInstalling { get { return _iLibrariesInstalling > 0; } }

        public void BeginLibraryInstall()
        {
            // Interlocked keeps the count right when several libraries install on separate
            // threads, e.g. two begins then one end leaves 1, so HasLibrariesInstalling stays
            // true. Every begin needs a matching end.
            Interlocked.Increment(ref _iLibrariesInstalling);
            FirePropertyChanged("HasLibrariesInstalling");
        }

        public void EndLibraryInstall()
        {
            Interlocked.Decrement(ref _iLibrariesInstalling);
            FirePropertyChanged("HasLibrariesInstalling");
        }
    }
}
