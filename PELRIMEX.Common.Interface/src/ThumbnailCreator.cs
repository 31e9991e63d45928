/*
 * Extracts an embedded picture from a file by scanning its bytes for a fixed start marker and then
 * for the first end marker after it. It returns the bytes from the start of the first marker
 * through the end of the second, or null when either marker is missing.
 */
using System;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Reads the preview picture that Revit (RFA/RVT) and AutoCAD (DWG) files carry inside them:
    /// the first embedded PNG image.
    /// </summary>
    public static class ThumbnailCreator
    {
        private static readonly byte[] PNG_START = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly byte[] PNG_END = { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };

        public static byte[] GetThumbnail(string sPath)
        {
            var arrFile = System.IO.File.ReadAllBytes(sPath);
            int iStart = IndexOf(arrFile, PNG_START, 0);
            if (iStart < 0)
            {
                return null;
            }
            // The search begins at the start marker, so an end marker earlier in the file is
            // ignored.
            int iEnd = IndexOf(arrFile, PNG_END, iStart);
            if (iEnd < 0)
            {
                return null;
            }
            // The length includes the whole end marker: with start 100 and end 500, the copy is
            // 500 + 8 - 100 = 408 bytes.
            var arrImage = new byte[iEnd + PNG_END.Length - iStart];
            Array.Copy(arrFile, iStart, arrImage, 0, arrImage.Length);
            return arrImage;
        }

        private static int IndexOf(byte[] arrData, byte[] arrPattern, int iFrom)
        {
            // The bound stops where the pattern would run past the array, so a file shorter than
            // the pattern skips the loop and yields -1.
            for (int i = iFrom; i <= arrData.Length - arrPattern.Length; i++)
            {
                int j = 0;
                while (j < arrPattern.Length && arrData[i + j] == arrPattern[j]) j++;
                if (j == arrPattern.Length) return i;
            }
            return -1;
        }
    }
}
