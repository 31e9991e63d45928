namespace PELRIMEX.Core.Entities
{
    // What ILibraryDAO.CompareLibrary hands back; no member of it is read in the code.
    public interface ILibraryCompareResult
    {
    }
}
