/*
 * An immutable 3D point read from the first three array entries. A shorter array throws
 * IndexOutOfRangeException, and extra entries are ignored.
 */
namespace PELRIMEX.IO.File.Data.Drawing.Util
{
    public class PELRIMEXPoint
    {
        public PELRIMEXPoint(double[] arrCoordinates)
        {
            X = arrCoordinates[0];
            Y = arrCoordinates[1];
            Z = arrCoordinates[2];
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        /// <summary>
        /// Returns a new array on each call, e.g. (1, 2, 3) gives {1, 2, 3}.
        /// </summary>
        public double[] ToArray() { return new double[] { X, Y, Z }; }
    }
}
