/*
 * Tests that alike covers lead the image list and that SampleComparer orders previews for each
 * sort type. The covers are generated two-colour PNGs, not downloads. Sorted sorts previews with a
 * comparer bound to a handler that has seen the same images.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DownloadImages;
using Xunit;

public class CoverTests
{
    // A cover of two halves, padded to fileSize bytes; the decoder stops at the picture's end.
    static InternetImage Cover(Color left, Color right, int size, int fileSize)
    {
        using (Bitmap bm = new Bitmap(size, size))
        using (Graphics g = Graphics.FromImage(bm))
        using (MemoryStream ms = new MemoryStream())
        {
            g.FillRectangle(new SolidBrush(left), 0, 0, size / 2, size);
            // The right half takes size - size / 2 columns, so an odd size such as 41 splits into
            // 20 and 21.
            g.FillRectangle(new SolidBrush(right), size / 2, 0, size - size / 2, size);
            bm.Save(ms, ImageFormat.Png);
            byte[] data = ms.ToArray();
            // Zero bytes are appended up to fileSize; Math.Max keeps the PNG whole when fileSize
            // is smaller, so 0 leaves it as encoded.
            Array.Resize(ref data, Math.Max(fileSize, data.Length));
            return new InternetImage("http://covers/" + size, data);
        }
    }

    [Fact]
    public void AlikeCoversLeadTheImageList()
    {
        InternetImage other = Cover(Color.Blue, Color.Yellow, 40, 0);
        InternetImage common = Cover(Color.Red, Color.White, 50, 0);
        InternetImage darker = Cover(Color.FromArgb(230, 0, 0), Color.FromArgb(230, 230, 230), 60, 0);
        SimilarImageListHandler handler = new SimilarImageListHandler();
        handler.AddImage(other);
        handler.AddImage(common);
        handler.AddImage(darker);
        // Although the blue-and-yellow cover was added first, the test expects the two
        // red-and-white covers ahead of it.
        Assert.Equal(new[] { common, darker, other }, handler.ImageList);
    }

    [Fact]
    public void SampleComparerSortsPreviews()
    {
        // Pixel sizes 2500, 3600, 1600; file sizes 8000, 2000, 4000; ratios 320, 1843, 409.
        ImagePreview c = new ImagePreview(Cover(Color.Red, Color.White, 50, 8000));
        ImagePreview b = new ImagePreview(Cover(Color.Blue, Color.Yellow, 60, 2000));
        ImagePreview a = new ImagePreview(Cover(Color.Red, Color.White, 40, 4000));
        SimilarImageListHandler handler = new SimilarImageListHandler();
        handler.AddImage(a.Image);
        handler.AddImage(b.Image);
        handler.AddImage(c.Image);
        Assert.Equal(new[] { c, b, a }, Sorted(SortTypes.NoSorting, handler, c, b, a));
        // Expected orders run largest first: pixel size b, c, a; file size c, a, b; ratio b, a, c.
        // Similar puts the two red-and-white covers together ahead of b.
        Assert.Equal(new[] { b, c, a }, Sorted(SortTypes.ImageSize, handler, c, b, a));
        Assert.Equal(new[] { c, a, b }, Sorted(SortTypes.FileSize, handler, c, b, a));
        Assert.Equal(new[] { a, c, b }, Sorted(SortTypes.Similar, handler, c, b, a));
        Assert.Equal(new[] { b, a, c }, Sorted(SortTypes.ImageToFileSizeRatio, handler, c, b, a));
    }

    static ImagePreview[] Sorted(SortTypes type, SimilarImageListHandler handler, params ImagePreview[] previews)
    {
        // Array.Sort works in place, and params builds a new array for each call, so every sort
        // starts from c, b, a.
        Array.Sort(previews, new SampleComparer(type, handler));
        return previews;
    }
}
