using System;
using System.ComponentModel;
using DownloadImages;
//Worker Thread
namespace DownloadLyrics
{

	// Summary:
	//     Represents a thread that wraps work thread.
	public class WorkerThread : BackgroundWorker
	{
		private LocationWorker m_worker;
		private WorkItem m_currentWorkItem;
		private Boolean m_threadBusy = false;

		private System.Threading.Thread m_current_thread = null;

		public WorkerThread(LocationWorker worker)
		{
			//UI thread
			m_worker = worker;
			m_currentWorkItem = null;

			base.WorkerReportsProgress = true;
			base.WorkerSupportsCancellation = true;
		}

		public Boolean ThreadBusy
		{
			get { return m_threadBusy; }
			set	{ m_threadBusy = value; }
		}

		public WorkItem CurrentWorkItem
		{
			get { return m_currentWorkItem; }
			set{ m_currentWorkItem = value; }
		}

		public void Abort()
		{
			try 
			{
				if (m_current_thread!=null) 
				{
					m_current_thread.Abort();
				}
			}
			catch
			{
				//We don't need to print the error string
			}
		}


		//Call back method from BackgroundWorker::RunWorkerAsync()
		//which loops continuously looking for work to do

		//As this method does actual work, it does not do UI operations
		//It does UI operations in ReportProgress()

		//work thread
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// The base call raises DoWork handlers first; the polling loop runs only after they
			// return.
			base.OnDoWork(e); //runs the call back method- which does work  here

			//Keeps on doing work until cancelled or work done.
			m_current_thread = System.Threading.Thread.CurrentThread; 
			// Cancellation is checked only between items, so a running ProcessWorkItem finishes
			// first.
			while (!CancellationPending)
			{
				//Get next work item
				WorkItem wi = m_worker.GetNextWorkItem();
				CurrentWorkItem = wi;

				if (wi != null)
				{
					lock (this)
					{
						// ThreadBusy is reset even on failure, because the catch swallows every
						// exception.
						ThreadBusy = true;

						try
						{
							if (wi.Level == WorkLevel.Lyrics)
							{
								// Stale lyrics jobs (a Version older than the downloader's
								// CurrentVersion) are dropped without reporting; equal or newer
								// versions go on to the UI.
								if (!(wi.Version < wi.Downloader.CurrentVersion))
								{
									// ReportProgress raises ProgressChanged on the thread that
									// started the worker, so UI updates happen there; the
									// percentage is unused.
									this.ReportProgress(0, wi.WorkURL);//call progress change
								}
							}
							else
							{
								wi.Downloader.ProcessWorkItem(wi);
							}
						}
						catch (Exception e1)
						{
							System.Diagnostics.Debug.WriteLine(e1.Message);
						}

						ThreadBusy = false;
						CurrentWorkItem = null;
					}
				}
				else
				{
					//Sleep a little while until next cycle
					System.Threading.Thread.Sleep(200);
				}
			}
		}
	}
}
