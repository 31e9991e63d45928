/*
 * Lists the column kinds a filter can group or show items by.
 */
namespace PELRIMEX.Interface.Model
{
    public enum BimFilColumn_TYPE
    {
        Type,
        Workset,
        Site,
        Level,
        Name,
    }
}
