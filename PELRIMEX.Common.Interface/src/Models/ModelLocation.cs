using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A catalogue location as the interface shows it, with its authors read on first use.
    /// </summary>
    public class ModelLocation : AModelAncestor
    {
        private ObservableCollection<ModelAuthor> _lstAuthors;

        public ModelLocation(ILOCATION objLocation)
        {
            Location = objLocation;
        }

        public ILOCATION Location { get; private set; }

        public string Number { get { return Location.Number; } }

        /// <summary>
        /// The location's name, marked when the location cannot be reached.
        /// </summary>
        public string Name
        {
            get { return IsAvailable ? Location.Name : string.Format(Properties.Resources.ModelLocation_UnavailableLocationFormat, Location.Name); }
        }

        public string Path { get { return Location.Path; } }

        public bool IsAvailable { get { return Location.IsAvailable; } }

        public LocationManager Manager { get { return ServiceManager.Current.GetManager(Location); } }

        /// <summary>
        /// The authors installed in the location; none while it cannot be reached.
        /// </summary>
        public ObservableCollection<ModelAuthor> Authors
        {
            get
            {
                if (_lstAuthors == null)
                {
                    var lstAuthors = new List<IAUTHOR>();
                    if (IsAvailable)
                        Manager.AuthorServices.LoadAuthors(lstAuthors);
                    _lstAuthors = new ObservableCollection<ModelAuthor>(lstAuthors.Select(objAuthor => new ModelAuthor(this, objAuthor)));
                }
                return _lstAuthors;
            }
        }

        /// <summary>
        /// True when the author's folder in this location can be written, so its libraries may be removed.
        /// </summary>
        public bool CheckIsAuthorReadOnly(IAUTHOR objAuthor)
        {
            string sProbe = System.IO.Path.Combine(Location.Path, "Libraries", objAuthor.Number, "write.lck");
            try
            {
                System.IO.File.WriteAllText(sProbe, string.Empty);
                System.IO.File.Delete(sProbe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ModelAuthor GetAuthor(string sAuthorNumber)
        {
            return Authors.FirstOrDefault(objAuthor => objAuthor.Number.Equals(sAuthorNumber, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
