namespace PELRIMEX.PlugIn.Revit.Utils
{
    /// <summary>
    /// Utilizado pelos comandos de inserção para distinguir entre os modos de inserção.
    /// </summary>
    public enum InsertMode
    {
        /// <summary>
        /// Quick is zero, so an unset InsertMode reads as Quick.
        /// </summary>
        Quick,
        Normal,
        Reinsert
    }
}
