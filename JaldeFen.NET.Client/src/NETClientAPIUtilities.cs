using System.Drawing;
using System.IO;

namespace JaldeFen.NET.Client {
    public static class NETClientAPIUtilities {
        /// <summary>
        /// The bytes of an image file (the avatar response) as an Image.
        /// </summary>
        public static Image GetImage(byte[] arrBytes) {
            return Image.FromStream(new MemoryStream(arrBytes));
        }
    }
}
