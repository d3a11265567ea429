/*
 * Finds cover images on a Spanish shop search page. Setting SearchTerm builds a path-style search
 * URL from the code-page-converted term and queues it. ProcessSearchResult reads each lazy-load
 * image attribute on the fetched page, strips any query string, and queues up to 50 accepted image
 * downloads tagged with the search item's version.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace DownloadImages
{
	internal class PriceministerESDownloader : ImageDownloader
	{
		public PriceministerESDownloader(LocationWorker locworker) : base(locworker)
		{
		}
		protected string GetSearchURL(string searchterm)
		{
			return "http://www.rakuten.es/buscar/" + ConvertLocaleSearchTerm(searchterm,28591)+"/37/?l-id=search_regular";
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
				// data-frz-src="https://images-eu.ssl-images-amazon.com/images/P/B000002VVX.08.LZZZZZZZ.jpg?data-frz-src="https://images-eu.ssl-images-amazon.com/images/P/B000002VVX.08.LZZZZZZZ.jpg?v=1423204625"
				pos = webpage.IndexOf("data-frz-src=\"", idx);
				if (pos >= 0)
				{
					pos += ("data-frz-src=\"").Length + 1;
					string url = GetURLAtPosition(webpage, pos);
					// Drops a query string such as a version tag. The check v_pos > 0 leaves a URL
					// that starts with '?' unchanged.
					int v_pos = url.IndexOf("?");
					if (v_pos > 0)
					{
						url = url.Substring(0, v_pos);
					}
                    if (AddWorkItem(new WorkItem(this, url, WorkLevel.ImageDownload, wi.Version)))
                    {
                        numFound++;
                    }
                }
                // pos was already moved past the attribute, so the next search resumes beyond it.
                idx = pos+1;
			} while (pos >= 0 && numFound < 50);
		}
	}
}
