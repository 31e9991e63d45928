namespace PELRIMEX.IO.File.Data.Drawing.Shape
{
    /// <summary>
    /// A 2D shape of a drawing: polygon, arc or spline.
    /// </summary>
    public interface IDSIShape
    {
    }
}
