using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace DownloadImages
{
    public class ImageProvider
    {
        public ProviderButton Button;
        public ImageDownloader ProviderObject = null;
        public ImageDownloader[] ProviderObjectList = null;
        public string ProviderName = "";

        /// <summary>
        /// Bumps the version on the single downloader and on every downloader in the list; either
        /// may be null and is then skipped.
        /// </summary>
        public void IncreaseProviderObjectsCurrentVersion()
        {
            if (ProviderObject != null)
                ProviderObject.CurrentVersion++;
            if (ProviderObjectList != null)
            {
                foreach (ImageDownloader dl in ProviderObjectList)
                {
                    dl.CurrentVersion++;
                }
            }
        }
    }

    public enum SortTypes
    {
        NoSorting,
        ImageSize,
        FileSize,
        Similar,
        ImageToFileSizeRatio
    }

    public class SampleComparer : IComparer
    {
        private SortTypes m_sorttype;
        private SimilarImageListHandler m_similar_handler;
        public SampleComparer(SortTypes type, SimilarImageListHandler sh)
        {
            m_sorttype = type;
            m_similar_handler = sh;
        }

        private int CompareLong(long x, long y)
        {
            if (x < y)
                return -1;

            else if (x == y)
                return 0;

            else
                return 1;
        }

        int IComparer.Compare(Object x, Object y)
        {
            // Objects that are not ImagePreview always compare as equal.
            if (x is ImagePreview && y is ImagePreview)
            {
                ImagePreview x1 = x as ImagePreview;
                ImagePreview y1 = y as ImagePreview;
                try
                {
                    if (m_sorttype == SortTypes.NoSorting)
                        return 0;

                    // Negated so larger values come first; the same applies to file size and
                    // ratio.
                    if (m_sorttype == SortTypes.ImageSize)
                        return -CompareLong(x1.PictureSize, y1.PictureSize);

                    else if (m_sorttype == SortTypes.FileSize)
                        return -CompareLong(x1.FileSize, y1.FileSize);

                    else if (m_sorttype == SortTypes.Similar)
                    {
                        List<InternetImage> sim_list = m_similar_handler.ImageList;
                        // IndexOf gives -1 for images missing from the similar list, so those sort
                        // before every listed image.
                        int x_value = sim_list.IndexOf(x1.Image);
                        int y_value = sim_list.IndexOf(y1.Image);
                        // Ascending order here keeps the similar list's own order.
                        return CompareLong(x_value, y_value);
                    }
                    else
                    {//Value = [Image size in Kb]/[File size in Kb];
                        try
                        {
                            // Ratio scaled by 1024, e.g. PictureSize 2048 and FileSize 1024 give
                            // 2048; the cast to long drops fractions, so ratios differing by less
                            // than one compare equal.
                            double x_value = (1024.0 * x1.PictureSize) / x1.FileSize;
                            double y_value = (1024.0 * y1.PictureSize) / y1.FileSize;
                            return -CompareLong((long)x_value, (long)y_value);
                        }
                        catch
                        {
                            double x_value = (1.0 * x1.PictureSize) / x1.FileSize;
                            double y_value = (1.0 * y1.PictureSize) / y1.FileSize;
                            return -CompareLong((long)x_value, (long)y_value);
                        }
                    }
                }
                catch
                {
                    return 0;
                }
            }
            else
                return 0;
        }// Compare
    }//SampleComparer class
}
