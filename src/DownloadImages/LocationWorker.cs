using System;
using System.Collections.Generic;
using DownloadLyrics;

namespace DownloadImages
{
    /// <summary>
    /// The work queue that all downloaders of one dialog share, run by a few WorkerThreads.
    /// </summary>
    public class LocationWorker
    {
        private Queue<WorkItem> m_queue = new Queue<WorkItem>();
        private Dictionary<string, bool> m_added = new Dictionary<string, bool>();
        private List<WorkerThread> m_threads = new List<WorkerThread>();

        /// <summary>
        /// Raised on a worker thread for each downloaded image.
        /// </summary>
        public event Action<InternetImage> ImageDownloaded;

        public void Start(int threadcount)
        {
            for (int n = 0; n < threadcount; n++)
            {
                WorkerThread thread = new WorkerThread(this);
                m_threads.Add(thread);
                thread.RunWorkerAsync();
            }
        }

        public void Stop()
        {
            foreach (WorkerThread thread in m_threads)
            {
                thread.CancelAsync();
            }
            m_threads.Clear();
        }

        /// <summary>
        /// Queues the item unless one with the same address and version was added before.
        /// </summary>
        public bool AddWorkItem(WorkItem wi)
        {
            lock (m_queue)
            {
                string key = wi.Version + " " + wi.WorkURL;
                if (m_added.ContainsKey(key))
                    return false;
                m_added[key] = true;
                m_queue.Enqueue(wi);
                return true;
            }
        }

        public WorkItem GetNextWorkItem()
        {
            lock (m_queue)
            {
                if (m_queue.Count == 0)
                    return null;
                return m_queue.Dequeue();
            }
        }

        internal void OnImageDownloaded(InternetImage image)
        {
            Action<InternetImage> handler = ImageDownloaded;
            if (handler != null)
                handler(image);
        }
    }
}
