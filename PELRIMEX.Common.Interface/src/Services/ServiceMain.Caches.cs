using System;
using System.Collections.Generic;
using System.IO;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.DAO.XmlDAO;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Parser;

namespace PELRIMEX.Common.Interface.Services
{
    public static partial class ServiceMain
    {
        /// <summary>
        /// The list of catalogue locations, beside the user's favorites and typicals.
        /// </summary>
        public static string LocationsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"JaldeFen\PELRIMEX\Locations.xml"); }
        }

        /// <summary>
        /// Starts the core over the XML database with this part's entity factories, then the
        /// catalogue cache and the start-page data.
        /// </summary>
        static partial void InitializeCaches(DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities)
        {
            ServiceManager.Initialize(new XmlDAOFactory(LocationsFile, new PELRIMEXParser()), new EntitiesFactory
            {
                FinishedProductFactory = new ModelFinishedItemFactory(),
                LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(),
                SmartSearchFactory = new SmartSearchFactory(),
                SharedFolderFactory = new SharedFolderFactory()
            });
            ServiceCache.Initialize();
            InitializeMetroData(enumDisplayType, lstGraphicPriorities);
        }

        /// <summary>
        /// Starts the start-page data (ServiceMain.MetroData.cs).
        /// </summary>
        static partial void InitializeMetroData(DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities);
    }
}
