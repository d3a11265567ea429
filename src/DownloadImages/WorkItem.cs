namespace DownloadImages
{
    public enum WorkLevel
    {
        MainSearchPage,
        ImageDownload,
        Lyrics
    }

    /// <summary>
    /// One queued request of a downloader: a search page or an image, stamped with the search's
    /// version.
    /// </summary>
    public class WorkItem
    {
        public readonly ImageDownloader Downloader;
        public readonly string WorkURL;
        public readonly WorkLevel Level;
        public readonly int Version;

        public WorkItem(ImageDownloader downloader, string url, WorkLevel level, int version)
        {
            Downloader = downloader;
            WorkURL = url;
            Level = level;
            Version = version;
        }
    }
}
