/*
 * Reduces any bitmap to a 16×16 RGB fingerprint for ImageData: the image is scaled to 512×512,
 * halved step by step down to 16×16, read out as 768 channel values and stretched so the brightest
 * value becomes 255. Each resize returns a new 24-bit bitmap that the caller disposes.
 */
namespace DownloadImages
{
    class Utilities
    {
        /// <summary>
        /// Draws the whole source onto a width×height canvas with bicubic interpolation, so the
        /// aspect ratio is not kept; the returned bitmap is owned by the caller.
        /// </summary>
        public static System.Drawing.Bitmap ResizeBitmap( System.Drawing.Bitmap bm, int width, int height)
        {
            System.Drawing.Bitmap resizedbitmap = new System.Drawing.Bitmap( width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb );
            resizedbitmap.SetResolution(72, 72);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resizedbitmap))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(bm, new System.Drawing.Rectangle(0, 0, width, height), 0, 0, bm.Width, bm.Height, System.Drawing.GraphicsUnit.Pixel);
            }
            return resizedbitmap;
        }

        /// <summary>
        /// Scales so the largest value maps to 255: with a maximum of 200, a value of 100 becomes
        /// 100*255/200 = 127 after integer division. Expects at least 768 entries.
        /// </summary>
        protected static void NormalizeArray(ref short[] list)
        {
            int n;
            int max = 0;
            for (n = 0; n < 16 * 16 * 3; n++)
            {
                if (list[n] > max)
                {
                    max = list[n];
                }
            }
            if (max == 0)
            {
                // An all-black image has nothing to scale and stays all zero.
                return;
            }
            for (n = 0; n < 16 * 16 * 3; n++)
            {
                list[n] = (short)((list[n] * 255) / max);
            }
        }

        public static short[] GetPixelList( System.Drawing.Bitmap bm )
        {
            short[] pixelinfo = new short[16 * 16 * 3];
            int pos = 0;
            // Each step halves the size, so every bicubic pass blends pixels over a two-to-one
            // reduction rather than one large jump.
            using (System.Drawing.Bitmap bm_512 = ResizeBitmap( bm, 512, 512))
            {
                using (System.Drawing.Bitmap bm_256 = ResizeBitmap( bm_512, 256, 256 ))
                {
                    using (System.Drawing.Bitmap bm_128 = ResizeBitmap( bm_256, 128, 128 ))
                    {
                        using (System.Drawing.Bitmap bm_64 = ResizeBitmap( bm_128, 64, 64 ))
                        {
                            using (System.Drawing.Bitmap bm_32 = ResizeBitmap( bm_64, 32, 32 ))
                            {
                                using (System.Drawing.Bitmap bm_16 = ResizeBitmap(bm_32, 16, 16))
                                {
                                    for (int y = 0; y < 16; y++)
                                    {
                                        for (int x = 0; x < 16; x++)
                                        {
                                            System.Drawing.Color c = bm_16.GetPixel(x, y);
                                            // Values are stored row by row as R, G, B; pixel (x=2,
                                            // y=1) lands at (1*16+2)*3 = 54 to 56.
                                            pixelinfo[pos++] = c.R;
                                            pixelinfo[pos++] = c.G;
                                            pixelinfo[pos++] = c.B;
                                        }
                                    }
                                    NormalizeArray(ref pixelinfo);
                                }
                            }
                        }
                    }
                }
            }
            return pixelinfo;
        }
    }
}
