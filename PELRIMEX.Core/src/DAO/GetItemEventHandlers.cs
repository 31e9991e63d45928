namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Function signature to retrieve a specific Product from a data source via callback.
    /// </summary>
    /// <param name="sPartNumber">The part number to retrieve.</param>
    /// <param name="objLibrary">The data source where the item will be retrieved.</param>
    /// <returns>The Product as designated by the characteristics of the object.  Null if not found.</returns>
    public delegate PELRIMEX.Core.Entities.IEDITABLE_PRODUCT GetProductEventHandler(string sPartNumber, PELRIMEX.Core.Entities.ILIBRARY objLibrary);
    /// <summary>
    /// Returns null when no typical matches; note that the argument order is the reverse of
    /// GetProductEventHandler.
    /// </summary>
    public delegate PELRIMEX.Core.Entities.IEDITABLE_TYPICAL GetTypicalEventHandler(PELRIMEX.Core.Entities.ILIBRARY objLibrary, string sNumber);
}
