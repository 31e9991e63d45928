namespace PELRIMEX.IO.File.Data
{
    // No value of it is named in the code; files carry it by name.
    public enum PELRIMEXLineStyleType
    {
    }
}
