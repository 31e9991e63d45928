/*
 * Declares a contract for objects that provide a status title.
 */
namespace PELRIMEX.Interface.Classes
{
    public interface ILibraryStatus
    {
        string GetStatusTitle();
    }
}
