/*
 * Gives the services that work on one location. The first read of each service property creates
 * the service from this location and the DAOs the factory gives for it, and later reads return
 * that same instance. No service is ever rebuilt here, so after a location's settings change,
 * LocationServices asks ServiceManager to forget the manager instead of updating it.
 */
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// The services of one location, each made on first use from the DAOs of that location.
    /// </summary>
    public class LocationManager
    {
        /// <summary>
        /// The factory is asked for every DAO, always with this manager's location.
        /// </summary>
        private readonly IDAOFactory _objFactory;
        private AuthorServices _objAuthorServices;
        private LibraryServices _objLibraryServices;
        private ProductServices _objProductServices;
        private OptionServices _objOptionServices;
        private TextureServices _objTextureServices;
        private PricingServices _objPricingServices;
        private StatisticsServices _objStatisticsServices;
        private SearchServices _objSearchServices;
        private SmartSearchServices _objSmartSearchServices;
        private SharedFolderServices _objSharedFolderServices;
        private LibraryTypicalServices _objLibraryTypicalServices;

        /// <summary>
        /// The manager can only be made inside this assembly.
        /// </summary>
        internal LocationManager(ILOCATION objLocation, IDAOFactory objFactory)
        {
            Location = objLocation;
            _objFactory = objFactory;
        }

        public ILOCATION Location { get; private set; }

        /// <summary>
        /// Each read asks the factory again, so services made at different times get separate
        /// LibraryDAO objects unless the factory returns the same one.
        /// </summary>
        private ILibraryDAO LibraryDAO { get { return _objFactory.GetLibraryDAO(Location); } }

        public AuthorServices AuthorServices
        {
            // ?? returns the stored service when there is one; otherwise the assignment stores a
            // new service and also yields it, so on one thread the constructor runs once per
            // manager.
            get { return _objAuthorServices ?? (_objAuthorServices = new AuthorServices(Location, LibraryDAO)); }
        }

        public LibraryServices LibraryServices
        {
            // LibraryServices is the only service here that gets the search DAO.
            get { return _objLibraryServices ?? (_objLibraryServices = new LibraryServices(Location, LibraryDAO, _objFactory.GetSearchDAO(Location))); }
        }

        public ProductServices ProductServices
        {
            get { return _objProductServices ?? (_objProductServices = new ProductServices(Location, LibraryDAO)); }
        }

        public OptionServices OptionServices
        {
            // OptionServices gets only the option DAO, not the location.
            get { return _objOptionServices ?? (_objOptionServices = new OptionServices(_objFactory.GetOptionDAO(Location))); }
        }

        public TextureServices TextureServices
        {
            // TextureServices gets both the option DAO and the texture DAO.
            get { return _objTextureServices ?? (_objTextureServices = new TextureServices(Location, LibraryDAO, _objFactory.GetOptionDAO(Location), _objFactory.GetTextureDAO(Location))); }
        }

        public PricingServices PricingServices
        {
            get { return _objPricingServices ?? (_objPricingServices = new PricingServices(Location, LibraryDAO, _objFactory.GetPricingDAO(Location))); }
        }

        public StatisticsServices StatisticsServices
        {
            // Here the statistics DAO comes before LibraryDAO in the arguments, while
            // PricingServices takes LibraryDAO first.
            get { return _objStatisticsServices ?? (_objStatisticsServices = new StatisticsServices(Location, _objFactory.GetStatisticsDAO(Location), LibraryDAO)); }
        }

        public SearchServices SearchServices
        {
            // SearchServices gets no DAO from this manager, only the location.
            get { return _objSearchServices ?? (_objSearchServices = new SearchServices(Location)); }
        }

        public SmartSearchServices SmartSearchServices
        {
            get { return _objSmartSearchServices ?? (_objSmartSearchServices = new SmartSearchServices(Location, _objFactory.GetSmartSearchDAO(Location))); }
        }

        public SharedFolderServices SharedFolderServices
        {
            // SharedFolderServices and LibraryTypicalServices each ask the factory for the library
            // typical DAO themselves, so they don't share a field.
            get { return _objSharedFolderServices ?? (_objSharedFolderServices = new SharedFolderServices(Location, _objFactory.GetSharedFolderDAO(Location), LibraryDAO, _objFactory.GetLibraryTypicalDAO(Location))); }
        }

        public LibraryTypicalServices LibraryTypicalServices
        {
            get { return _objLibraryTypicalServices ?? (_objLibraryTypicalServices = new LibraryTypicalServices(Location, _objFactory.GetLibraryTypicalDAO(Location), LibraryDAO)); }
        }
    }
}
