/*
 * Reads the file, walks its JPEG segments to the first Exif block and checks the entries of its
 * first image directory; a missing file, or an offset past the end, throws and ends in 0.
 */
using System.IO;

namespace CORE
{
    public static class BaseActivityExtensions
    {
        /// <summary>
        /// Degrees to turn a photo so it shows upright, from its JPEG EXIF orientation (tag 0x0112);
        /// a photo without one, or that can't be read, is not turned.
        /// </summary>
        public static int GetRotateForImage(string path)
        {
            try
            {
                var bytes = File.ReadAllBytes(path);
                // Starts after the start-of-image marker and skips each segment's marker and
                // big-endian length, e.g. length 0x0010 at i moves to i + 18; a byte other than
                // 0xFF ends the scan.
                for (int i = 2; i + 10 < bytes.Length && bytes[i] == 0xFF; i += 2 + (bytes[i + 2] << 8 | bytes[i + 3]))
                {
                    if (bytes[i + 1] != 0xE1 || bytes[i + 4] != 'E' || bytes[i + 5] != 'x') continue;

                    // The TIFF header comes after the marker, the length and the six-byte Exif
                    // identifier.
                    int tiff = i + 10;
                    bool little = bytes[tiff] == 'I';
                    int Read(int at, int size) => little
                        ? (size == 2 ? bytes[at] | bytes[at + 1] << 8 : bytes[at] | bytes[at + 1] << 8 | bytes[at + 2] << 16 | bytes[at + 3] << 24)
                        : (size == 2 ? bytes[at] << 8 | bytes[at + 1] : bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3]);

                    int ifd = tiff + Read(tiff + 4, 4);
                    for (int entry = 0, count = Read(ifd, 2); entry < count; entry++)
                    {
                        // Entries are 12 bytes each after the 2-byte count; a short value sits at
                        // offset 8.
                        int at = ifd + 2 + entry * 12;
                        if (Read(at, 2) != 0x0112) continue;
                        switch (Read(at + 8, 2))
                        {
                            case 3: return 180;
                            case 6: return 90;
                            case 8: return 270;
                            default: return 0;
                        }
                    }
                }
            }
            catch
            {
            }
            return 0;
        }
    }
}
