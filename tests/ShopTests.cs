/*
 * Runs each shop downloader, and the dialog built on them, against sample pages read from local
 * files. The static constructor routes http and https requests to LocalWebRequestCreator. Search
 * runs one downloader on a started LocationWorker and compares the covers that arrive, and
 * Previews waits for the dialog's panel to fill. The term holds an umlaut and an ampersand, so
 * each shop's encoding of them is exercised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DownloadImages;
using LocalWeb;
using Xunit;

public class ShopTests
{
    public const string Term = "Mot\u00f6rhead & Girlschool";

    static ShopTests()
    {
        // The sample site of the stand-in; the example program routes to it by its App.config.
        Environment.SetEnvironmentVariable("LOCALWEB_DIR", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/LocalWeb/site"));
        // Once registered, every WebClient request for http or https is answered from the files in
        // the site's index.txt, and an unlisted address throws a 404 WebException.
        WebRequest.RegisterPrefix("http://", new LocalWebRequestCreator());
        WebRequest.RegisterPrefix("https://", new LocalWebRequestCreator());
    }

    static void Search(Func<LocationWorker, ImageDownloader> make, params string[] expected)
    {
        LocationWorker worker = new LocationWorker();
        List<string> arrived = new List<string>();
        // The event is raised on worker threads, so the list is guarded by a lock.
        worker.ImageDownloaded += delegate(InternetImage image) { lock (arrived) arrived.Add(image.URL); };
        worker.Start(3);
        make(worker).SearchTerm = Term;
        // The loop waits up to 100 x 100 ms for the expected count; the extra 500 ms lets any
        // surplus cover arrive and fail the comparison.
        for (int n = 0; n < 100 && arrived.Count < expected.Length; n++)
            Thread.Sleep(100);
        Thread.Sleep(500);
        worker.Stop();
        // Both lists are sorted because three threads deliver covers in no fixed order.
        arrived.Sort();
        Array.Sort(expected);
        Assert.Equal(expected, arrived);
    }

    [Fact]
    public void USAmazon()
    {
        Search(w => new USAmazonDownloader(w), "https://m.media-amazon.com/images/I/71aX.jpg", "https://m.media-amazon.com/images/I/61bY.jpg", "https://m.media-amazon.com/images/I/51cZ.jpg");
    }

    [Fact]
    public void BuecherDE()
    {
        Search(w => new BuecherDEDownloader(w), "https://bilder.buecher.de/produkte/35/35798/35798517.z.jpg", "https://bilder.buecher.de/produkte/12/12345/12345678.z.jpg", "https://bilder.buecher.de/produkte/40/40001/40001234.z.jpg");
    }

    [Fact]
    public void LastFM()
    {
        Search(w => new LastFMDownloader(w), "https://lastfm-img2.akamaized.net/i/u/800s/9a1.jpg", "https://lastfm-img2.akamaized.net/i/u/800s/9b2.jpg", "https://lastfm-img2.akamaized.net/i/u/800s/9c3.jpg");
    }

    [Fact]
    public void MioMusik()
    {
        Search(w => new MioMusikDownloader(w), "http://www.miomusik.com/covers/1001_CD_large.jpg", "http://www.miomusik.com/covers/1002_Single_large.jpg", "http://www.miomusik.com/covers/1003_CD_large.jpg");
    }

    [Fact]
    public void PriceministerES()
    {
        Search(w => new PriceministerESDownloader(w), "https://images-eu.ssl-images-amazon.com/images/P/B000002VVX.08.LZZZZZZZ.jpg", "https://images-eu.ssl-images-amazon.com/images/P/B000002ABC.08.LZZZZZZZ.jpg", "https://images-eu.ssl-images-amazon.com/images/P/B000002XYZ.08.LZZZZZZZ.jpg");
    }

    [Fact]
    public void Walmart()
    {
        Search(w => new WalmartDownloader(w), "https://i5.walmartimages.com/asr/w1.jpg?odnHeight=450&odnWidth=450", "https://i5.walmartimages.com/asr/w2.jpeg?odnHeight=450&odnWidth=450", "https://i5.walmartimages.com/asr/w3.jpeg?odnHeight=450&odnWidth=450");
    }

    [Fact]
    public void ANewSearchDropsTheOldOnesWork()
    {
        // The worker is never started, so queued items stay put and the test runs them by hand.
        LocationWorker worker = new LocationWorker();
        ImageProvider provider = new ImageProvider();
        provider.ProviderObject = new LastFMDownloader(worker);
        provider.ProviderObject.SearchTerm = Term;
        WorkItem page = worker.GetNextWorkItem();
        // The test expects this call to lift CurrentVersion above the page's version, so both
        // items below are dropped: the page queues nothing and the unlisted address is never
        // fetched.
        provider.IncreaseProviderObjectsCurrentVersion();
        provider.ProviderObject.ProcessWorkItem(page);
        // An address the stand-in doesn't list would throw if it were fetched.
        provider.ProviderObject.ProcessWorkItem(new WorkItem(provider.ProviderObject, "http://unlisted/a.jpg", WorkLevel.ImageDownload, page.Version));
        // An empty queue shows that the stale page added no image items.
        Assert.Null(worker.GetNextWorkItem());
    }

    [Fact]
    public void TheDialogShowsTheChosenShopsCovers()
    {
        ShowImages dialog = new ShowImages(Term);
        // The sort is chosen before Show, and the test expects the first covers in that order.
        dialog.m_sort.SelectedItem = SortTypes.ImageSize;
        dialog.Show();
        Assert.Equal(new[] { "https://m.media-amazon.com/images/I/71aX.jpg", "https://m.media-amazon.com/images/I/51cZ.jpg", "https://m.media-amazon.com/images/I/61bY.jpg" }, Previews(dialog));
        // After the third provider's button is clicked, the test expects that shop's covers
        // instead of the first ones.
        dialog.m_providers[2].Button.PerformClick();
        Assert.Equal(new[] { "https://lastfm-img2.akamaized.net/i/u/800s/9a1.jpg", "https://lastfm-img2.akamaized.net/i/u/800s/9c3.jpg", "https://lastfm-img2.akamaized.net/i/u/800s/9b2.jpg" }, Previews(dialog));
        dialog.Close();
    }

    // The addresses of the dialog's previews, in their order, once three have arrived.
    static List<string> Previews(ShowImages dialog)
    {
        // Application.DoEvents runs the dialog's pending messages while this thread waits, up to
        // 500 x 20 ms, for three previews.
        for (int n = 0; n < 500 && dialog.m_previews.Controls.Count < 3; n++)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        List<string> urls = new List<string>();
        foreach (ImagePreview preview in dialog.m_previews.Controls)
            urls.Add(preview.Image.URL);
        return urls;
    }
}
