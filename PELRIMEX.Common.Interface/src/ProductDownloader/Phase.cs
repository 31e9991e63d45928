namespace PELRIMEX.Common.Interface.ProductDownloader
{
    /// <summary>
    /// Where a graphic stands on its way to the disk.
    /// </summary>
    public enum Phase
    {
        None,
        Checking,
        NeedDownload,
        Done,
        Failed
    }
}
