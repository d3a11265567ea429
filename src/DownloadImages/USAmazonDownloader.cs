/*
 * Points the shared Amazon downloader at the US store by setting BaseURL and building its keyword
 * search URL.
 */
using System.Web;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace DownloadImages
{
	internal class USAmazonDownloader : BaseAmazonDownloader
	{
		public USAmazonDownloader(LocationWorker locworker) : base(locworker)
		{
			BaseURL = "https://www.amazon.com";
		}

		public override string GetSearchURL(string search)
		{
        // The term is converted to UTF-8 before ampersands are replaced.
        return "https://www.amazon.com/s/ref=nb_ss?url=search-alias%3Daps&field-keywords="+ReplaceAndCharacter(ConvertUTF8SearchTerm(search))+"&ie=UTF8&x=0&y=0";
		}
	}
}
