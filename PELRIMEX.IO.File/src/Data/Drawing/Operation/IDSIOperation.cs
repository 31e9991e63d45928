namespace PELRIMEX.IO.File.Data.Drawing.Operation
{
    /// <summary>
    /// An operation that turns a drawing's shapes into 3D.
    /// </summary>
    public interface IDSIOperation
    {
    }
}
