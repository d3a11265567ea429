/*
 * Turns a search term into queued work: the search page is fetched as one work item, its thumbnail
 * links are found by their size parameters, rewritten to request the 450×450 version, and queued
 * as image downloads tagged with the search's version.
 */
using System;

namespace DownloadImages
{
    class WalmartDownloader : ImageDownloader
    {
        public WalmartDownloader( LocationWorker locworker ) : base( locworker )
        {
        }

        protected string GetSearchURL(string searchterm)
        {
            string new_term = ReplaceAndCharacter(ConvertLocaleSearchTerm(searchterm, 28591));
            return "http://walmart.com/search/search-ng.do?search_constraint=4104&ic=16_0&Find=Find&search_query=" +
                new_term;
        }

        public override string SearchTerm
        {
            set
            {
                string url = GetSearchURL( value );
                // Setting the term queues the search page with CurrentVersion, which the later
                // download items carry forward.
                AddWorkItem( new WorkItem( this, url, WorkLevel.MainSearchPage, CurrentVersion ) );
            }
        }

        /// <summary>
        /// Finds every case-insensitive match of the size phrase, so size 100 gives
        /// "odnWidth=100&amp;odnHeight=100"; matches whose URL is not on the expected image host
        /// are skipped. Setting pos to idx + 1 resumes the search just past each match.
        /// </summary>
        protected void ProcessOneItem(int size, string result, int version)
        {
            string search_phrase = "odnWidth=" + size + "&odnHeight=" + size;
            int pos = 0;
            int idx;
            do
            {
                idx = result.IndexOf(search_phrase, pos, StringComparison.CurrentCultureIgnoreCase);
                if (idx >= 0)
                {
                    string url = GetURLAtPosition(result, idx);
                    if (url.Contains("walmartimages.com"))
                    {
                        url = url.Replace(search_phrase, "odnHeight=450&odnWidth=450").Replace(".gif", ".jpg");
                        AddWorkItem(new WorkItem(this, url, WorkLevel.ImageDownload, version));
                    }
                }
                pos = idx + 1;
            }
            while (idx >= 0);
        }

        protected override void ProcessSearchResult(WorkItem wi)
        {
            // Links in the page are HTML-encoded, so "&amp;" is decoded first or the size phrase
            // would never match.
            string result = RetrieveWebPage(wi.WorkURL).Replace("&amp;", "&");
            // Each thumbnail size used on the page is scanned in turn, and every match is
            // rewritten to the same 450×450 request form.
            ProcessOneItem(60, result, wi.Version);
            ProcessOneItem(100, result, wi.Version);
            ProcessOneItem(200, result, wi.Version);
            ProcessOneItem(450, result, wi.Version);
            ProcessOneItem(180, result, wi.Version);
        }
    }
}
