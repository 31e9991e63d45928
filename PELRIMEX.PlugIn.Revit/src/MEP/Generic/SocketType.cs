namespace PELRIMEX.PlugIn.Revit.MEP.Generic
{
    /// <summary>
    /// This enum can be extended in future.
    /// </summary>
    public enum SocketType
    {
        /// <summary>
        /// None is zero, so an unset SocketType field holds it.
        /// </summary>
        kMEPSocketNone,
        kMEPSocketPipe,
        kMEPSocketFitting,
        kMEPSocketEquipment
    }
}
