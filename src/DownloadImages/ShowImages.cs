/*
 * Builds a cover-search window with one button per shop, a sort selector and a scrolling panel of
 * previews. Every shop's downloader shares one LocationWorker, which is started when the form
 * loads, stopped when it closes and reports each finished image through an event raised off the UI
 * thread. Clicking a shop bumps every provider's version, clears the previews and hands the search
 * term to that shop's downloader. Each image that arrives is added to a fresh similarity list and
 * shown as a preview, and then all previews are re-sorted with SampleComparer under the chosen
 * SortTypes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace DownloadImages
{
    /// <summary>
    /// The dialog of the cover search: a button per shop, the choice of sorting, and the previews
    /// of the covers found at the shop chosen last.
    /// </summary>
    public class ShowImages : Form
    {
        private string m_searchterm;
        /// <summary>
        /// One worker is passed to every downloader, so all shops feed the same ImageDownloaded
        /// event.
        /// </summary>
        private LocationWorker m_locworker = new LocationWorker();
        /// <summary>
        /// Replaced on every search, so the Similar ordering only covers images from the current
        /// shop.
        /// </summary>
        private SimilarImageListHandler m_similar_handler = new SimilarImageListHandler();
        internal List<ImageProvider> m_providers = new List<ImageProvider>();
        internal ComboBox m_sort = new ComboBox();
        internal FlowLayoutPanel m_previews = new FlowLayoutPanel();

        public ShowImages(string searchterm)
        {
            m_searchterm = searchterm;
            Text = searchterm;
            Size = new System.Drawing.Size(720, 520);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.AutoSize = true;
            AddProvider(buttons, "USAmazon", new USAmazonDownloader(m_locworker));
            AddProvider(buttons, "BuecherDE", new BuecherDEDownloader(m_locworker));
            AddProvider(buttons, "LastFM", new LastFMDownloader(m_locworker));
            AddProvider(buttons, "MioMusik", new MioMusikDownloader(m_locworker));
            AddProvider(buttons, "PriceministerES", new PriceministerESDownloader(m_locworker));
            AddProvider(buttons, "Walmart", new WalmartDownloader(m_locworker));
            m_sort.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list holds the enum values themselves, so SortPreviews can cast SelectedItem
            // straight back to SortTypes.
            foreach (SortTypes type in Enum.GetValues(typeof(SortTypes)))
                m_sort.Items.Add(type);
            m_sort.SelectedItem = SortTypes.Similar;
            // The handler is attached after the default is set, so choosing Similar here does not
            // trigger a sort.
            m_sort.SelectedIndexChanged += new EventHandler(SortChanged);
            buttons.Controls.Add(m_sort);
            m_previews.Dock = DockStyle.Fill;
            m_previews.AutoScroll = true;
            // The Fill panel is added before the Top panel because docking lays out later-added
            // controls first, so the previews take only the space left below the buttons.
            Controls.Add(m_previews);
            Controls.Add(buttons);
            m_locworker.ImageDownloaded += new Action<InternetImage>(ImageDownloaded);
        }

        /// <summary>
        /// Links the provider and its button both ways, so the shared click handler can recover the
        /// provider from the sender.
        /// </summary>
        private void AddProvider(Control buttons, string name, ImageDownloader downloader)
        {
            ImageProvider provider = new ImageProvider();
            provider.ProviderName = name;
            provider.ProviderObject = downloader;
            provider.Button = new ProviderButton();
            provider.Button.Provider = provider;
            provider.Button.Text = name;
            provider.Button.AutoSize = true;
            provider.Button.Click += new EventHandler(ProviderButtonClick);
            buttons.Controls.Add(provider.Button);
            m_providers.Add(provider);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The worker must be running before the first search queues work, so this comes before
            // Search.
            m_locworker.Start(4);
            // The first provider registered in the constructor, the USAmazon one, is searched
            // automatically on opening.
            Search(m_providers[0]);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_locworker.Stop();
            base.OnFormClosed(e);
        }

        private void ProviderButtonClick(object sender, EventArgs e)
        {
            Search(((ProviderButton)sender).Provider);
        }

        private void Search(ImageProvider provider)
        {
            // Work still queued for the shop shown before is dropped.
            foreach (ImageProvider p in m_providers)
                p.IncreaseProviderObjectsCurrentVersion();
            // Disposing a control removes it from its parent's collection, so the count falls each
            // pass and the loop ends.
            while (m_previews.Controls.Count > 0)
                m_previews.Controls[0].Dispose();
            m_similar_handler = new SimilarImageListHandler();
            provider.ProviderObject.SearchTerm = m_searchterm;
        }

        // Called on a worker thread.
        private void ImageDownloaded(InternetImage image)
        {
            // BeginInvoke queues AddPreview on the UI thread without blocking the worker, because
            // the controls may only be touched there.
            BeginInvoke(new Action<InternetImage>(AddPreview), image);
        }

        private void AddPreview(InternetImage image)
        {
            // The image goes into the similarity list before sorting, so its index is known to the
            // comparer.
            m_similar_handler.AddImage(image);
            m_previews.Controls.Add(new ImagePreview(image));
            SortPreviews();
        }

        private void SortChanged(object sender, EventArgs e)
        {
            SortPreviews();
        }

        private void SortPreviews()
        {
            // The controls are copied into an array because Array.Sort cannot sort the control
            // collection in place.
            ImagePreview[] previews = new ImagePreview[m_previews.Controls.Count];
            m_previews.Controls.CopyTo(previews, 0);
            Array.Sort(previews, new SampleComparer((SortTypes)m_sort.SelectedItem, m_similar_handler));
            // FlowLayoutPanel places children in collection order, so setting each index to its
            // sorted position reorders the display.
            for (int n = 0; n < previews.Length; n++)
                m_previews.Controls.SetChildIndex(previews[n], n);
        }
    }

    public class ImageProvider
    {
        public ProviderButton Button;
        public ImageDownloader ProviderObject = null;
        public ImageDownloader[] ProviderObjectList = null;
        public string ProviderName = "";

        /// <summary>
        /// Raises the version of the single downloader and of every downloader in the list,
        /// skipping whichever one is null.
        /// </summary>
        public void IncreaseProviderObjectsCurrentVersion()
        {
            if (ProviderObject != null)
                ProviderObject.CurrentVersion++;
            if (ProviderObjectList != null)
            {
                foreach (ImageDownloader dl in ProviderObjectList)
                {
                    dl.CurrentVersion++;
                }
            }
        }
    }

    public enum SortTypes
    {
        NoSorting,
        ImageSize,
        FileSize,
        Similar,
        ImageToFileSizeRatio
    }

    public class SampleComparer : IComparer
    {
        private SortTypes m_sorttype;
        private SimilarImageListHandler m_similar_handler;
        public SampleComparer(SortTypes type, SimilarImageListHandler sh)
        {
            m_sorttype = type;
            m_similar_handler = sh;
        }

        /// <summary>
        /// Returns -1, 0 or 1; callers negate it for a descending order, so sizes 300 and 500 give
        /// 1 and 500 comes first.
        /// </summary>
        private int CompareLong(long x, long y)
        {
            if (x < y)
                return -1;

            else if (x == y)
                return 0;

            else
                return 1;
        }

        int IComparer.Compare(Object x, Object y)
        {
            // Any pair that is not two previews is treated as equal.
            if (x is ImagePreview && y is ImagePreview)
            {
                ImagePreview x1 = x as ImagePreview;
                ImagePreview y1 = y as ImagePreview;
                try
                {
                    // Every pair compares equal, so no order is imposed.
                    if (m_sorttype == SortTypes.NoSorting)
                        return 0;

                    if (m_sorttype == SortTypes.ImageSize)
                        return -CompareLong(x1.PictureSize, y1.PictureSize);

                    else if (m_sorttype == SortTypes.FileSize)
                        return -CompareLong(x1.FileSize, y1.FileSize);

                    else if (m_sorttype == SortTypes.Similar)
                    {
                        List<InternetImage> sim_list = m_similar_handler.ImageList;
                        // A lower index in the similarity list sorts earlier, and an image missing
                        // from it gets -1 and sorts ahead of all listed ones.
                        int x_value = sim_list.IndexOf(x1.Image);
                        int y_value = sim_list.IndexOf(y1.Image);
                        return CompareLong(x_value, y_value);
                    }
                    else
                    {//Value = [Image size in Kb]/[File size in Kb];
                        try
                        {
                            // With a picture size of 2000 and a file size of 4096, this gives 1024
                            // × 2000 / 4096 = 500, and higher ratios come first.
                            double x_value = (1024.0 * x1.PictureSize) / x1.FileSize;
                            double y_value = (1024.0 * y1.PictureSize) / y1.FileSize;
                            // Casting to long truncates, so ratios of 500.2 and 500.9 both become
                            // 500 and compare equal.
                            return -CompareLong((long)x_value, (long)y_value);
                        }
                        catch
                        {
                            double x_value = (1.0 * x1.PictureSize) / x1.FileSize;
                            double y_value = (1.0 * y1.PictureSize) / y1.FileSize;
                            return -CompareLong((long)x_value, (long)y_value);
                        }
                    }
                }
                catch
                {
                    // Any exception while comparing makes the pair count as equal instead of
                    // stopping the sort.
                    return 0;
                }
            }
            else
                return 0;
        }// Compare
    }//SampleComparer class
}
