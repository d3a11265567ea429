/*
 * Turns a search term into queued image downloads in two stages. Setting SearchTerm queues the
 * album search page. ProcessSearchResult then fetches that page, finds small thumbnail URLs, and
 * queues each .jpg in its 800s size under the search item's version.
 */
using System;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace DownloadImages
{
	internal class LastFMDownloader : ImageDownloader
	{
		public LastFMDownloader(LocationWorker locworker) : base(locworker)
		{
		}
		protected string GetSearchURL(string searchterm)
		{
			return "https://www.last.fm/search/albums?q=" + ReplaceAndCharacter(searchterm);
		}
		public override string SearchTerm
		{
			set
			{
				string url = GetSearchURL(value);
				AddWorkItem(new WorkItem(this, url, WorkLevel.MainSearchPage, CurrentVersion));
			}
		}
		protected override void ProcessSearchResult(WorkItem wi)
		{
			string webpage = RetrieveWebPage(wi.WorkURL);

			int pos;
			int idx = 0;
			int numFound = 0;
			do
			{
				pos = webpage.IndexOf("lastfm-img2.akamaized.net/i/u/64s/", idx);
				if (pos >= 0)
				{
					string url = GetURLAtPosition(webpage, pos);
					if (url.ToLower().Contains(".jpg"))
					{
						// Improve read size
						url = url.Replace("/64s/", "/800s/");

						if(AddWorkItem(new WorkItem(this, url, WorkLevel.ImageDownload, wi.Version)))
						{
							numFound++;
						}
					}
				}
				// Restarting one past the match stops IndexOf from finding the same hit again.
				// When nothing is found, pos is -1, and the loop condition ends the scan.
				idx = pos + 1;
			} while (pos >= 0 && numFound<50);
		}
	}
}
