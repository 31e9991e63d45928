namespace PELRIMEX.Core.Factories
{
    /// <summary>
    /// The factories the program hands to the core, so the core creates the program's own entity classes.
    /// </summary>
    public class EntitiesFactory
    {
        public IFinishedProductFactory FinishedProductFactory { get; set; }
        public ILocalTypicalFactory LocalTypicalFactory { get; set; }
        public ILibraryTypicalFactory LibraryTypicalFactory { get; set; }
        public ISmartSearchFactory SmartSearchFactory { get; set; }
        public ISharedFolderFactory SharedFolderFactory { get; set; }
    }
}
