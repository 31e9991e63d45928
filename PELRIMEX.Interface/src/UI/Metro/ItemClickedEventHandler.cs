namespace PELRIMEX.Interface.UI.Metro
{
    /// <summary>
    /// Event handler to raise when an item in the choice tab has been clicked.
    /// </summary>
    /// <param name="objArgs">Event arguments</param>
    public delegate void ItemClickedEventHandler(object sender, ItemClickedEventArgs objArgs);
}
