/*
 * Sets a search term to queue the search page, then scans the fetched page for product image links
 * on the image host. Each link is rewritten to its z.jpg variant and queued for download, and the
 * scan stops after 50 accepted items.
 */
using System;
using System.Text;

namespace DownloadImages
{
    class BuecherDEDownloader : ImageDownloader
    { 
        //http://www.buecher.de/gp/search/ref=quicksearchbar?plain_query=Metallica%20"No%20Life%20'Til%20Leather"&medientyp=cds
        private string m_searchtext = "";
        public BuecherDEDownloader(LocationWorker locworker) : base(locworker)
        {    
        }
        public string BaseURL
        {
            get {
                return "http://www.buecher.de";
            }
        }
        /// <summary>
        /// The query text and a result count of 15 are joined, UTF-8 encoded and then Base64
        /// encoded into one path segment, so characters in the term need no separate URL escaping
        /// there.
        /// </summary>
        protected string GetSearchURL(string searchterm)
        {
            string param = "query=" + ReplaceAndCharacter(m_searchtext) + "&results=15";
            string encodedparam = Convert.ToBase64String(Encoding.UTF8.GetBytes(param));
            return "https://www.buecher.de/ni/search_search/quick_search/q/" + encodedparam + "/receiver_object/shop_search_quicksearch/";
        }

        override public string SearchTerm
        {
            set {
                // This is stored before building the URL because GetSearchURL reads this field.
                m_searchtext = value;
                string url = GetSearchURL(m_searchtext);
                AddWorkItem(new WorkItem(this, url, WorkLevel.MainSearchPage, CurrentVersion));
                return;
            }
        }
        protected override void ProcessSearchResult(WorkItem wi)
        {
            string searchpage = RetrieveWebPage(wi.WorkURL);
            int pos;
            int curpos = 0;
            int addcount = 0;
            // Each pass searches from one character after the previous hit, so the same match is
            // never found twice.
            do { pos = searchpage.IndexOf("https://bilder.buecher.de/produkte/", curpos);
                //<div class="col-xs-5 col-xs-3 col-sm-2 col-md-3 col-lg-2"><img class="img-responsive" src="https://bilder.buecher.de/produkte/35/35798/35798517.{k|mq}.jpg"></div>
                if (pos >= 0)
                { 
                    string url = ImageDownloader.GetURLAtPosition(searchpage, pos + 1);
                    // For example, a path ending in 35798517.k.jpg becomes 35798517.z.jpg.
                    url = url.Replace("k.jpg", "z.jpg").Replace("n.jpg", "z.jpg").Replace("mq.jpg", "z.jpg");
                    // Only items that AddWorkItem accepts count toward the cap of 50.
                    if (AddWorkItem(new WorkItem(this, url, WorkLevel.ImageDownload, wi.Version)))
                        addcount++;
                }
                curpos = pos + 1;
            } while (pos >= 0 && addcount < 50);
            return;
        }
    }
}
