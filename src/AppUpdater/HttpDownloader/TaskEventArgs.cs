using System;

namespace AppUpdater.HttpDownloader
{
		///<summary>
		///	Generic TaskEventArgs class, used when Task triggers event.
		///</summary>
	public class TaskEventArgs : EventArgs
	{
		/// <summary>
		/// May be null when the event is not tied to a particular task.
		/// </summary>
		private DownloadTask currentDownloadTask;

			/// <summary>
			/// Constructor for TaskEventArgs.
			/// </summary>
			/// <param name="task">The task in the sender of the event</param> 
		public TaskEventArgs(DownloadTask task)
		{
			currentDownloadTask = task;
		}

		/// <summary>
		/// Current task for the sender of the event. Can be null for events not associated to a task.
		/// </summary>
		public DownloadTask Task{ get{ return currentDownloadTask; }}
	}

	/// <summary>
	/// Progress payload shared by the task-level and item-level progress events. Handlers can ask
	/// to stop the transfer through Cancel.
	/// </summary>
	public class BaseDownloadProgressEventArgs : EventArgs
	{
		bool cancel = false;
		long bytesTotal;
		long bytesTransferred;

		public BaseDownloadProgressEventArgs(long bytesTotal, long bytesTransferred)
		{
			this.bytesTotal = bytesTotal;
			this.bytesTransferred = bytesTransferred;
		}

		public long BytesTotal { get{ return bytesTotal; } }
		public long BytesTransferred { get{ return bytesTransferred; } }
		public bool Cancel
		{
			get { return cancel; }
			// Cancel latches: once any handler sets it true, a later handler assigning false
			// leaves it true.
			set { cancel = cancel ? true : value; }
		}
	}


	public class DownloadTaskProgressEventArgs : BaseDownloadProgressEventArgs
	{
		private DownloadTask task;
		public DownloadTaskProgressEventArgs(long bytesTotal, long bytesTransferred, DownloadTask task):base(bytesTotal, bytesTransferred)
		{
			this.task = task;
		}

		public DownloadTask Task { get { return task; } }
	}

	/// <summary>
	/// Event argument base that contains informations about download task errors.
	/// </summary>
	public class DownloadTaskErrorEventArgs : TaskEventArgs
	{
		private Exception exception;

		/// <summary>
		/// Constructor of DownloadTaskErrorEventArgs.
		/// </summary>
		/// <param name="task">Task associated to the event.</param>
		/// <param name="exception">Exception associated to the event.</param>
		public DownloadTaskErrorEventArgs(DownloadTask task, Exception exception):base(task)
		{
			this.exception = exception;
		}

		/// <summary>
		/// Exception associated to the event.
		/// </summary>
		public Exception Exception { get { return exception; } }
	}

	public class DownloadItemEventArgs : System.EventArgs
	{
		private DownloadItem downloadItem;

		public DownloadItemEventArgs(DownloadItem item)
		{
			this.downloadItem = item;
		}

		public DownloadItem DownloadItem { get { return downloadItem; } }
	}

	/// <summary>
	/// Custom event argument that contains informations on errors and the download item associated to it.
	/// </summary>
	public class DownloadItemErrorEventArgs : DownloadItemEventArgs
	{
		private System.Exception exception;
		
		public DownloadItemErrorEventArgs(DownloadItem item, System.Exception exception):base(item)
		{
			this.exception = exception;
		}
		
		public System.Exception Exception { get { return exception; } }		
	}

	public class DownloadProgressEventArgs : BaseDownloadProgressEventArgs
	{
		DownloadItem downloadItem;

		public DownloadProgressEventArgs(long bytesTotal, long bytesTransferred, DownloadItem item)
			: base(bytesTotal, bytesTransferred)
		{
			this.downloadItem = item;
		}

		public DownloadItem DownloadItem
		{
			get { return downloadItem; }
		}
	}

	/// <summary>
	/// Class that represent the StartedDownload event argument.
	/// </summary>
	public class DownloadStartedEventArgs : DownloadItemEventArgs
	{
		bool cancel;

		public DownloadStartedEventArgs (DownloadItem item):base(item)
		{
			cancel = false;
		}

		public bool Cancel
		{
			get{ return cancel; }
			// Same latch as the progress Cancel: once true, it cannot be reset to false by another
			// subscriber.
			set{ cancel = cancel ? true : value; }
		}
	}

	/// <summary>
	/// Custom event argument that contains pending downloads at DownloadEngine startup.
	/// </summary>	
	public class PendingDownloadsDetectedEventArgs : System.EventArgs
	{
		private DownloadItem[] pendingDownloads;
		/// <summary>
		/// Only this assembly can raise this event. The array is stored as passed, so a handler
		/// sees and can alter the caller's array.
		/// </summary>
		internal PendingDownloadsDetectedEventArgs (DownloadItem [] items)
		{
			this.pendingDownloads = items;
		}

		public DownloadItem [] DownloadItems {get{return pendingDownloads;}}
	}
}
