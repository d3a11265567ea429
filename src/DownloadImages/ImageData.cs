/*
 * Holds a 768-value colour fingerprint (16×16 pixels × 3 channels) as a rounded running average of
 * every fingerprint added to it, so one instance can stand for a group of images. Fingerprints
 * come from Utilities.GetPixelList, and two instances are compared by summed squared difference.
 */
using System;

namespace DownloadImages
{
    public class ImageData : IDisposable
    {
        short[] m_image_data;
        /// <summary>
        /// Number of fingerprints already merged into the buffer; 0 means it still holds its
        /// initial zeros.
        /// </summary>
        short m_num_images_average;

        public ImageData()
        {
            m_num_images_average = 0;
            m_image_data = new short[16 * 16 * 3];
        }

        public void Dispose()
        {
            m_image_data = null;
        }

        public ImageData( System.Drawing.Bitmap bm )
            : this()
        {
            this.AddImageToAverage( bm );
        }

        public short[] Data
        {
            get
            {
                return m_image_data;
            }
        }

        public short NumAverages
        {
            get
            {
                return m_num_images_average;
            }
        }

        public void AddImageToAverage( System.Drawing.Bitmap bm )
        {
            short[] list = Utilities.GetPixelList( bm );
            AddImageToAverage( list );
        }

        public void AddImageToAverage(ImageData data)
        {
            AddImageToAverage(data.Data);
        }

        public void AddImageToAverage(short[] list)
        {
            try
            {
                short max_val = (short)( m_num_images_average + 1);
                short rounder = (short)(max_val / 2);
                for (int n = 0; n < list.Length; ++n)
                {
                    // Weights the old average by the count so far: with a count of 2, a stored 100
                    // and a new 130, (2*100 + 130 + 1) / 3 = 110. Adding half the divisor rounds
                    // to the nearest value instead of truncating.
                    m_image_data[n] = (short)( ( m_num_images_average * m_image_data[n] + list[n] + rounder ) / max_val );
                }
                // The count rises only after all values are merged; when an exception is thrown,
                // the empty catch below skips this increment.
                ++m_num_images_average;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sums squared per-value differences over the argument's length; identical data gives 0,
        /// and a uniform gap of 10 on all 768 values gives 76800.
        /// </summary>
        public long CalcDifferenceToImageData( ImageData data )
        {
            int diff;
            long sum = 0;
            try
            {
                short[] val = data.Data;
                for (int n = 0; n < val.Length; ++n)
                {
                    diff = m_image_data[n] - val[n];
                    sum += diff * diff;
                }
            }
            catch
            {
            }
            return sum;
        }


    }
}
