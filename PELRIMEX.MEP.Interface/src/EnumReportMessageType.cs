namespace PELRIMEX.MEP.Interface
{
    /// <summary>
    /// Kind of a report message (ReportMessageProxy.Type). Values equal the ResultType of
    /// PELRIMEX.PlugIn.Revit, which callers cast to int.
    /// </summary>
    public enum EnumReportMessageType { Null = 0, Info = 1, Error = 2, Warning = 3 }
}
