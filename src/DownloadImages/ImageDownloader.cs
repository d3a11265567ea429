/*
 * Holds what every shop downloader shares: the worker queue it feeds, the version that marks its
 * current search, and the handling of a dequeued item. ProcessWorkItem hands a search page to the
 * shop's ProcessSearchResult, which queues image items. An image item is downloaded, decoded into
 * an InternetImage and reported through the worker's ImageDownloaded event. Items stamped below
 * CurrentVersion are dropped.
 */
using System;
using System.Net;
using System.Text;
using System.Web;

namespace DownloadImages
{
    /// <summary>
    /// Base of every shop: queues its search page, and downloads the covers that the shop's
    /// ProcessSearchResult queues.
    /// </summary>
    public abstract class ImageDownloader
    {
        private LocationWorker m_locworker;
        private int m_current_version = 0;

        public ImageDownloader(LocationWorker locworker)
        {
            m_locworker = locworker;
        }

        public int CurrentVersion
        {
            get { return m_current_version; }
            set { m_current_version = value; }
        }

        public abstract string SearchTerm { set; }

        protected abstract void ProcessSearchResult(WorkItem wi);

        protected bool AddWorkItem(WorkItem wi)
        {
            return m_locworker.AddWorkItem(wi);
        }

        public void ProcessWorkItem(WorkItem wi)
        {
            // Work of an older search is dropped.
            if (wi.Version < CurrentVersion)
                return;
            // Items of level Lyrics match neither branch and do nothing here.
            if (wi.Level == WorkLevel.MainSearchPage)
            {
                ProcessSearchResult(wi);
            }
            else if (wi.Level == WorkLevel.ImageDownload)
            {
                byte[] data;
                using (WebClient client = new WebClient())
                {
                    data = client.DownloadData(wi.WorkURL);
                }
                InternetImage image = new InternetImage(wi.WorkURL, data);
                // The version is checked again because it can rise while the download runs; a
                // cover of an older search is then not reported.
                if (wi.Version >= CurrentVersion)
                    m_locworker.OnImageDownloaded(image);
            }
        }

        protected string RetrieveWebPage(string url)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// The address around pos, from the quote before it to the next quote after it.
        /// </summary>
        public static string GetURLAtPosition(string text, int pos)
        {
            char[] quotes = new char[] { '"', '\'' };
            // Example: in src="abc" with pos at b (index 6), the quote before is at 4, so start is
            // 5. The next quote is at 8, which gives abc. With no quote before pos, start becomes
            // 0.
            int start = text.LastIndexOfAny(quotes, pos) + 1;
            int end = text.IndexOfAny(quotes, pos);
            if (end < 0)
                end = text.Length;
            return text.Substring(start, end - start);
        }

        protected static string ReplaceAndCharacter(string term)
        {
            // Only the ampersand is encoded, so a term such as A & B cannot split the query's
            // parameters; every other character stays as it is.
            return term.Replace("&", "%26");
        }

        protected static string ConvertUTF8SearchTerm(string term)
        {
            return HttpUtility.UrlEncode(term, Encoding.UTF8);
        }

        protected static string ConvertLocaleSearchTerm(string term, int codepage)
        {
            return HttpUtility.UrlEncode(term, Encoding.GetEncoding(codepage));
        }
    }
}
