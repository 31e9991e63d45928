namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// Formats an object for export; sFullPath is the target file, for formatters that write it
    /// themselves.
    /// </summary>
    public delegate string CustomFormatter<T>(T obj, string sFullPath);

    /// <summary>
    /// An exporter: when AutoSave is false, the caller writes the text Export returns to the file.
    /// </summary>
    public interface IEXPORTABLE<T>
    {
        string Filter { get; }
        bool AutoSave { get; }
        bool CanExport();
        string Export(string sFullPath);
    }
}
