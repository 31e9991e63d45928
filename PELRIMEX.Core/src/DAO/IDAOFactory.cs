/*
 * Hands out data access in two ways: ten kinds come from Get methods that take a location, and the
 * location list, favorites, local typicals and project manager are single properties with no
 * location. Caching is turned off or on for all of them at once.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Hands out the data-access objects of each kind, per location where the kind is per location.
    /// </summary>
    public interface IDAOFactory
    {
        ILibraryDAO GetLibraryDAO(ILOCATION objLocation);
        ISearchDAO GetSearchDAO(ILOCATION objLocation);
        ITextureDAO GetTextureDAO(ILOCATION objLocation);
        IOptionDAO GetOptionDAO(ILOCATION objLocation);
        IPricingDAO GetPricingDAO(ILOCATION objLocation);
        IStatisticsDAO GetStatisticsDAO(ILOCATION objLocation);
        ILibraryTypicalDAO GetLibraryTypicalDAO(ILOCATION objLocation);
        IUserTagDAO GetUserTagDAO(ILOCATION objLocation);
        ISmartSearchDAO GetSmartSearchDAO(ILOCATION objLocation);
        ISharedFolderDAO GetSharedFolderDAO(ILOCATION objLocation);

        ILocationDAO LocationDAO { get; }
        IFavoriteDAO FavoriteDAO { get; }
        ILocalTypicalDAO LocalTypicalDAO { get; }
        IProjectManager ProjectManager { get; }

        /// <summary>
        /// IsCacheDisabled reads back the state that these two calls set.
        /// </summary>
        void DisableAllCaching();
        void EnableAllCaching();
        bool IsCacheDisabled();
    }
}
