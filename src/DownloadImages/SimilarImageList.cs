/*
 * Groups images judged alike, keeping their fingerprints merged into one running average that new
 * candidates are compared against. AddImage updates the average and the member list together, so
 * the two stay in step.
 */
using System;
using System.Collections.Generic;

namespace DownloadImages
{
    public class SimilarImageList
    {
        ImageData m_average_image_data;
        List<InternetImage> m_image_list;
        /// <summary>
        /// Random tie-breaker drawn once per list, used by SimilarImageListHandler.Compare to order
        /// lists of equal size.
        /// </summary>
        int m_random_number;

        public SimilarImageList()
        {
            m_average_image_data = new ImageData();
            m_image_list = new List<InternetImage>();
            Random rnd = new Random();
            m_random_number = rnd.Next();
        }

        public int AdditionalValue
        {
            get
            {
                return m_random_number;
            }
        }

        public List<InternetImage> Elements
        {
            get
            {
                return m_image_list;
            }
        }

        public long GetDifference( InternetImage image )
        {
            return m_average_image_data.CalcDifferenceToImageData( image.ImageData );
        }

        public long GetDifference( ImageData image )
        {
            return m_average_image_data.CalcDifferenceToImageData( image );
        }

        public ImageData AverageImageData
        {
            get
            {
                return m_average_image_data;
            }
        }

        /// <summary>
        /// Each image's fingerprint counts once in the average, so a list holding 3 images weights
        /// its average by 3 against the next one.
        /// </summary>
        public void AddImage( InternetImage image )
        {
            m_average_image_data.AddImageToAverage( image.ImageData );
            m_image_list.Add( image );
        }
    }
}
