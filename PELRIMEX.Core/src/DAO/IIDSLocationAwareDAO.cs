namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// A data-access object bound to one location whose caching can be switched off and on.
    /// </summary>
    public interface IIDSLocationAwareDAO
    {
        void DisableCaching();
        void EnableCaching();
    }
}
