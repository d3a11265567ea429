using System.Drawing;
using System.IO;

namespace DownloadImages
{
    /// <summary>
    /// One downloaded cover with its fingerprint.
    /// </summary>
    public class InternetImage
    {
        public readonly string URL;
        public readonly Bitmap Bitmap;
        public readonly long FileSize;
        public readonly ImageData ImageData;

        public InternetImage(string url, byte[] data)
        {
            URL = url;
            // GDI+ reads the stream while the bitmap lives, so it is left open.
            Bitmap = new Bitmap(new MemoryStream(data));
            FileSize = data.Length;
            ImageData = new ImageData(Bitmap);
        }
    }
}
