/*
 * Searches an Amazon shop. Setting SearchTerm queues the shop's search page at CurrentVersion.
 * ProcessSearchResult, reached through ImageDownloader.ProcessWorkItem, scans that page for result
 * images and queues each full-size address as an image download of the same version. Each shop
 * supplies only GetSearchURL.
 */
using System.Text.RegularExpressions;

namespace DownloadImages
{
    /// <summary>
    /// The search of the Amazon shops; each shop gives its BaseURL and search address.
    /// </summary>
    internal abstract class BaseAmazonDownloader : ImageDownloader
    {
        public string BaseURL = "";

        public BaseAmazonDownloader(LocationWorker locworker) : base(locworker)
        {
        }

        public abstract string GetSearchURL(string search);

        public override string SearchTerm
        {
            set
            {
                // The item is stamped with the current version, so raising the version before a
                // new search makes this page stale.
                AddWorkItem(new WorkItem(this, GetSearchURL(value), WorkLevel.MainSearchPage, CurrentVersion));
            }
        }

        protected override void ProcessSearchResult(WorkItem wi)
        {
            string webpage = RetrieveWebPage(wi.WorkURL);
            string marker = "<img class=\"s-image\" src=\"";
            int pos;
            int idx = 0;
            int numFound = 0;
            do
            {
                // <img class="s-image" src="https://m.media-amazon.com/images/I/51abc._AC_UY218_.jpg" ...>
                pos = webpage.IndexOf(marker, idx);
                if (pos >= 0)
                {
                    pos += marker.Length;
                    // Dropping the size part ("._AC_UY218_") asks for the full-size image.
                    string url = Regex.Replace(GetURLAtPosition(webpage, pos), @"\._[^./]*_\.", ".");
                    // The shared queue refuses an address already queued in this version, and a
                    // refused address is not counted, so up to 50 distinct images are queued per
                    // page.
                    if (AddWorkItem(new WorkItem(this, url, WorkLevel.ImageDownload, wi.Version)))
                    {
                        numFound++;
                    }
                }
                idx = pos + 1;
            } while (pos >= 0 && numFound < 50);
        }
    }
}
