namespace PELRIMEX.PlugIn.Revit.Controllers
{
    /// <summary>
    /// Names of the families the add-in builds on the fly; the temporary family is saved in %TEMP% as this name (plus an id) and ".rfa".
    /// </summary>
    public static class RALMETEC_Fields_Family
    {
        public const string JALDEFEN_RALMETEC_TEMP_FAMILY = "JALDEFEN_RALMETEC_TEMP_FAMILY";
    }
}
