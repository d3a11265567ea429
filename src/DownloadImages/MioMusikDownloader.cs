/*
 * Scrapes album cover images from a search site. Setting SearchTerm queues the search page for
 * that term. ProcessSearchResult scans the page for small CD and single images, cuts each quoted
 * path out of the markup, switches it to the large variant, and queues it as a download under the
 * search item's version, stopping after 50 accepted items.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace DownloadImages
{
	internal class MioMusikDownloader : ImageDownloader
	{
		public MioMusikDownloader(LocationWorker locworker) : base(locworker)
		{
		}

		public string BaseURL
		{
			get
			{
				return "http://www.miomusik.com";
			}
		}

		protected string GetSearchURL(string searchterm)
		{
			return BaseURL + "/search.php?q=" + ReplaceAndCharacter(searchterm);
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

			int pos,pos2;
			int idx = 0;
			int numFound = 0;

			do
			{
				pos = webpage.IndexOf("_CD_small.jpg", idx);
				pos2 = webpage.IndexOf("_Single_small.jpg", idx);
				// Takes whichever suffix appears first. For example, a CD hit at 500 and a single
				// hit at 300 give pos 300, so the later CD match is found on a following pass.
				if (pos2 >= 0 && (pos < 0 || pos2 < pos))
					pos = pos2;

				if (pos >= 0)
				{
					// Find the actual path of the URL
					int urlStart = webpage.Substring(0, pos).LastIndexOf("'");
					int urlEnd = webpage.IndexOf("'", pos);
					// A urlStart of -1 means no quote was found, and 0 means a quote at the very
					// start; both cases skip the match.
					if ((urlEnd > urlStart) && (urlStart>0))
					{
						urlStart++;
						string url = webpage.Substring(urlStart, urlEnd - urlStart);
						// Improve read size
						url = url.Replace("_small.jpg", "_large.jpg");

						// The quoted value is joined to BaseURL, so it is treated as a path on the
						// site.
						if(AddWorkItem(new WorkItem(this, BaseURL+url, WorkLevel.ImageDownload, wi.Version)))
						{
							numFound++;
						}
					}
				}
				idx = pos + 1;
			} while (pos >= 0 && numFound<50);
		}
	}
}
