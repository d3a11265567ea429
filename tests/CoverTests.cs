using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DownloadImages;
using Xunit;

public class CoverTests
{
    // A cover of two halves; shade scales its colours.
    internal static InternetImage Cover(Color left, Color right, int size, double shade)
    {
        using (Bitmap bm = new Bitmap(size, size))
        using (Graphics g = Graphics.FromImage(bm))
        using (MemoryStream ms = new MemoryStream())
        {
            g.FillRectangle(new SolidBrush(Shade(left, shade)), 0, 0, size / 2, size);
            g.FillRectangle(new SolidBrush(Shade(right, shade)), size / 2, 0, size - size / 2, size);
            bm.Save(ms, ImageFormat.Png);
            return new InternetImage("http://covers/" + size, ms.ToArray());
        }
    }

    static Color Shade(Color c, double shade)
    {
        return Color.FromArgb((int)(c.R * shade), (int)(c.G * shade), (int)(c.B * shade));
    }

    [Fact]
    public void AlikeCoversLeadTheImageList()
    {
        InternetImage other = Cover(Color.Blue, Color.Yellow, 40, 1.0);
        InternetImage common = Cover(Color.Red, Color.White, 50, 1.0);
        InternetImage darker = Cover(Color.Red, Color.White, 60, 0.9);
        SimilarImageListHandler handler = new SimilarImageListHandler();
        handler.AddImage(other);
        handler.AddImage(common);
        handler.AddImage(darker);
        Assert.Equal(new[] { common, darker, other }, handler.ImageList);
    }

    // Pads the encoded picture to fileSize bytes; the decoder stops at the picture's end.
    static ImagePreview Preview(Color left, int size, int fileSize)
    {
        byte[] data = new byte[fileSize];
        using (Bitmap bm = new Bitmap(size, size))
        using (Graphics g = Graphics.FromImage(bm))
        using (MemoryStream ms = new MemoryStream())
        {
            g.FillRectangle(new SolidBrush(left), 0, 0, size / 2, size);
            bm.Save(ms, ImageFormat.Png);
            ms.ToArray().CopyTo(data, 0);
        }
        return new ImagePreview(new InternetImage("http://covers/" + size, data));
    }

    [Fact]
    public void SampleComparerSortsPreviews()
    {
        // Pixel sizes 2500, 3600, 1600; file sizes 8000, 2000, 4000; ratios 320, 1843, 409.
        ImagePreview c = Preview(Color.Red, 50, 8000);
        ImagePreview b = Preview(Color.Blue, 60, 2000);
        ImagePreview a = Preview(Color.Red, 40, 4000);
        SimilarImageListHandler handler = new SimilarImageListHandler();
        handler.AddImage(a.Image);
        handler.AddImage(b.Image);
        handler.AddImage(c.Image);
        Assert.Equal(new[] { c, b, a }, Sorted(SortTypes.NoSorting, handler, c, b, a));
        Assert.Equal(new[] { b, c, a }, Sorted(SortTypes.ImageSize, handler, c, b, a));
        Assert.Equal(new[] { c, a, b }, Sorted(SortTypes.FileSize, handler, c, b, a));
        Assert.Equal(new[] { a, c, b }, Sorted(SortTypes.Similar, handler, c, b, a));
        Assert.Equal(new[] { b, a, c }, Sorted(SortTypes.ImageToFileSizeRatio, handler, c, b, a));
    }

    static ImagePreview[] Sorted(SortTypes type, SimilarImageListHandler handler, params ImagePreview[] previews)
    {
        Array.Sort(previews, new SampleComparer(type, handler));
        return previews;
    }
}
