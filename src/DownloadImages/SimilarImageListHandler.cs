/*
 * Clusters incoming images into SimilarImageList groups by fingerprint distance, keeps the groups
 * sorted largest first, and exposes all their images as one flattened list in that order. AddImage
 * places an image in the first close group or starts a new one, then lets that group be absorbed
 * into another close group. AddImage, MergeLists and ImageList all lock the handler, so the groups
 * and the cached flat list change together.
 */
using System;
using System.Collections.Generic;

namespace DownloadImages
{
    public class SimilarImageListHandler : IComparer< SimilarImageList >
    {
        /// <summary>
        /// Limit on the summed squared difference: a uniform gap of 30 on all 768 values gives
        /// 691200, inside it; a gap of 31 gives 738048, outside it.
        /// </summary>
        const long MAX_DIFFERENCE = 700000;

        List<SimilarImageList> m_lists;

        /// <summary>
        /// Larger groups sort first; equal sizes fall back to the random AdditionalValue, higher
        /// first, and only identical values compare equal.
        /// </summary>
        public int Compare(SimilarImageList x, SimilarImageList y)
        {
            if (x.Elements.Count > y.Elements.Count)
                return -1;
            if (x.Elements.Count == y.Elements.Count)
            {
                if (x.AdditionalValue < y.AdditionalValue)
                {
                    return 1;
                }
                if (x.AdditionalValue == y.AdditionalValue)
                {
                    return 0;
                }
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Cached flattened list; it stays null until the first change and is rebuilt by ImageList
        /// only when m_changed is set.
        /// </summary>
        List<InternetImage> m_image_list = null;
        bool m_changed = false;

        public SimilarImageListHandler()
        {
            m_lists = new List<SimilarImageList>();
        }

        public List<InternetImage> ImageList
        {
            get
            {
                lock (this)
                {
                    if (m_changed)
                    {
                        m_image_list = new List<InternetImage>();
                        foreach (SimilarImageList list in m_lists)
                        {
                            m_image_list.AddRange(list.Elements);
                        }
                        m_changed = false;
                    }
                    return m_image_list;
                }
            }
        }

        /// <summary>
        /// Folds the given list into the first other list whose average is within the limit, adding
        /// its images one by one and then removing it; at most one merge happens per call. The lock
        /// is reentrant, so calling this from AddImage while already holding it works.
        /// </summary>
        public void MergeLists( SimilarImageList list )
        {
            long diff;
            SimilarImageList best_list = null;
            lock (this)
            {
                foreach (SimilarImageList check in m_lists)
                {
                    if (check != list)
                    {
                        diff = list.GetDifference(check.AverageImageData);
                        if (diff < MAX_DIFFERENCE)
                        {
                            best_list = check;
                            break;
                        }
                    }
                }
                if (best_list != null)
                {
                    foreach (InternetImage image in list.Elements)
                    {
                        best_list.AddImage(image);
                    }
                    m_lists.Remove(list);
                    m_changed = true;
                }
            }
        }

        public void AddImage(InternetImage image)
        {
            lock (this)
            {
                foreach (SimilarImageList list in m_lists)
                {
                    long diff = list.GetDifference(image);
                    if (diff < MAX_DIFFERENCE)
                    {
                        //
                        //  adding this image puts it into a similar list
                        //
                        list.AddImage(image);
                        // The return right after means the outer foreach is not resumed once
                        // MergeLists has removed an entry from m_lists.
                        MergeLists(list);
                        m_lists.Sort(this);
                        m_changed = true;
                        return;
                    }
                }
                //
                //  It's a completely different image, let's make a new list
                //
                SimilarImageList newlist = new SimilarImageList();
                newlist.AddImage(image);
                m_lists.Add(newlist);
                m_lists.Sort(this);
                m_changed = true;
            }
        }
    }
}
