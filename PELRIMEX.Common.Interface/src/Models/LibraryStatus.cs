namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// Where an online library stands against the installed ones; All selects every library.
    /// </summary>
    public enum LibraryStatus
    {
        All,
        Available,
        Installed,
        Outdated
    }
}
