/*
 * Builds a fixed 160 by 180 panel for one InternetImage. The bitmap is zoomed into a 160-pixel
 * square, and a label beneath it gives width x height and the file size in KB. PictureSize and
 * FileSize expose those figures.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DownloadImages
{
    /// <summary>
    /// Shows one downloaded cover with its pixel size and file size.
    /// </summary>
    public class ImagePreview : Panel
    {
        private InternetImage m_image;

        public ImagePreview(InternetImage image)
        {
            m_image = image;
            Size = new Size(160, 180);
            PictureBox picture = new PictureBox();
            picture.Bounds = new Rectangle(0, 0, 160, 160);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Image = image.Bitmap;
            Label label = new Label();
            label.Bounds = new Rectangle(0, 160, 160, 20);
            // KB are rounded up: 8000 bytes give (8000 + 1023) / 1024 = 8. FileSize reads m_image,
            // so m_image must be assigned before this line.
            label.Text = image.Bitmap.Width + "x" + image.Bitmap.Height + ", " + (FileSize + 1023) / 1024 + " KB";
            Controls.Add(picture);
            Controls.Add(label);
        }

        public InternetImage Image
        {
            get { return m_image; }
        }

        public long PictureSize
        {
            // The width is widened to long before multiplying, so 50000 by 50000 does not overflow
            // int.
            get { return (long)m_image.Bitmap.Width * m_image.Bitmap.Height; }
        }

        public long FileSize
        {
            get { return m_image.FileSize; }
        }
    }

    /// <summary>
    /// The button of one ImageProvider.
    /// </summary>
    public class ProviderButton : Button
    {
        public ImageProvider Provider;
    }
}
