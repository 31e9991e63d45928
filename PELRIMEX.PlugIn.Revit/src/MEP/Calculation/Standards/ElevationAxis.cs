namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards
{
    /// <summary>
    /// Axis identifier in elevation.
    /// </summary>
    public enum ElevationAxis
    {
        /// <summary>
        /// kNoneAxis is zero, so default(ElevationAxis) and unset fields give it.
        /// </summary>
        kNoneAxis, /*Undefined Axis*/
        kXAxis, /*Horizontal Axis - Shows Altura/Profundidade*/
        kYAxis, /*Vertical Axis*/
        kZAxis, /*Planal*/
    };
}
