/*
 * Wraps an author entity for one location. Its libraries are loaded once through that location's
 * library services and wrapped as ModelLibrary with this author as parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// An author of a location, with its libraries read on first use.
    /// </summary>
    public class ModelAuthor : AModelAncestor
    {
        /// <summary>
        /// Null until Libraries is first read.
        /// </summary>
        private ObservableCollection<ModelLibrary> _lstLibraries;

        public ModelAuthor(ModelLocation objLocation, IAUTHOR objAuthor)
        {
            Location = objLocation;
            Author = objAuthor;
        }

        public ModelLocation Location { get; private set; }

        public IAUTHOR Author { get; private set; }

        public string Number { get { return Author.Number; } }

        public string Name { get { return Author.Name; } }

        public string ManufacturerCode { get { return Author.ManufacturerCode; } }

        public ObservableCollection<ModelLibrary> Libraries
        {
            get
            {
                // Loaded only once; libraries the services gain or lose afterwards are not seen by
                // this model.
                if (_lstLibraries == null)
                {
                    var lstLibraries = new List<ILIBRARY>();
                    Location.Manager.LibraryServices.LoadLibraries(lstLibraries, Author);
                    _lstLibraries = new ObservableCollection<ModelLibrary>(lstLibraries.Select(objLibrary => new ModelLibrary(this, objLibrary)));
                }
                return _lstLibraries;
            }
        }

        public ModelLibrary GetLibrary(string sLibraryNumber)
        {
            // Reading this loads the libraries if needed; the match ignores case, the first match
            // wins, and null means none.
            return Libraries.FirstOrDefault(objLibrary => objLibrary.Number.Equals(sLibraryNumber, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
