/*
 * Shows the download scheduler's work as one ordered list for a bound view. Start attaches
 * scheduler events whose handlers move to the UI dispatcher and call StartRefresh. StartRefresh
 * runs RebuildItems unless a drag reorder is in progress; in that case one rebuild waits until
 * IsReordering turns false. Commands go straight to the scheduler, and the list changes only on
 * the next rebuild.
 */
using App.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

internal sealed class DownloadQueueViewModel : NotifyingModel
{
	private bool _isPaused;
	private bool _isReordering;
	private bool _refreshDeferred;
	private bool _isNoInternet;
	private bool _isEmpty;
	private int _unfinishedCount;
	private bool _hasDownloadable;
	private bool _hasFailed;
	private readonly TaskScheduler2 _service = TaskScheduler2.GetInstance();
	private readonly IBookRepository _booksDataProvider = ServiceRegistry.GetAccountProvider();
	private readonly IAsyncOperations _settingService = ServiceRegistry.GetHostProvider();
	/// <summary>
	/// Book ids shown as queued before the scheduler reports a task for them. An id leaves this
	/// list when its task completes or shows up in the finished list.
	/// </summary>
	private readonly List<string> _pendingBookIds = new();
	/// <summary>
	/// Item view models are reused across rebuilds so bound rows keep their identity. A book's
	/// entry is dropped when its task stops, which forces a fresh item next time.
	/// </summary>
	private readonly Dictionary<string, DownloadItemViewModel> _itemCache = new();
	private readonly ObservableCollection<DownloadItemViewModel> _items = new();
	private readonly string _pauseButtonLabel = StringExtensions.Translate("PauseButtonLabel");
	private readonly string _resumeButtonLabel = StringExtensions.Translate("ResumeButtonLabel");
	private readonly string _moreMenuToolTip = StringExtensions.Translate("MoreMenuToolTip");
	private readonly string _pausedTitle = StringExtensions.Translate("PausedTitle");
	private readonly string _pausedDescription = StringExtensions.Translate("PausedDescription");
	private readonly string _noInternetLabel = StringExtensions.Translate("NoInternetLabel");
	private readonly string _emptyTitle = StringExtensions.Translate("EmptyTitle");
	private readonly string _emptyDescriptionFirst = StringExtensions.Translate("EmptyDescriptionFirst");
	private readonly string _emptyDescriptionSecond = StringExtensions.Translate("EmptyDescriptionSecond");
	private readonly string _reorderToolTip = StringExtensions.Translate("ReorderToolTip");
	private string _title = StringExtensions.Translate("DownloadQueue");

	public DownloadQueueViewModel()
	{
	}

	public ObservableCollection<DownloadItemViewModel> Items => _items;

	public string PauseButtonLabel => _pauseButtonLabel;

	public string ResumeButtonLabel => _resumeButtonLabel;

	public string MoreMenuToolTip => _moreMenuToolTip;

	public string PausedTitle => _pausedTitle;

	public string PausedDescription => _pausedDescription;

	public string NoInternetLabel => _noInternetLabel;

	public string EmptyTitle => _emptyTitle;

	public string EmptyDescriptionFirst => _emptyDescriptionFirst;

	public string EmptyDescriptionSecond => _emptyDescriptionSecond;

	public string ReorderToolTip => _reorderToolTip;

	public string Title
	{
		get => _title;
		private set
		{
			_title = value;
			RaisePropertyChanged(nameof(Title));
		}
	}

	public bool IsPaused
	{
		get => _isPaused;
		private set
		{
			_isPaused = value;
			RaisePropertyChanged(nameof(IsPaused));
			RaisePropertyChanged(nameof(PauseButtonText));
			RaisePropertyChanged(nameof(IsPauseButtonEnabled));
		}
	}

	public string PauseButtonText => _isPaused
		? ResumeButtonLabel
		: PauseButtonLabel;

	/// <summary>
	/// While paused the button stays enabled so the user can resume. Otherwise it is enabled only
	/// when something is queued or started.
	/// </summary>
	public bool IsPauseButtonEnabled => _isPaused || _hasDownloadable;

	public bool IsReordering
	{
		get => _isReordering;
		set
		{
			_isReordering = value;
			// Leaving reorder mode runs the one rebuild that StartRefresh deferred, so
			// event-driven rebuilds wait until the drag ends.
			if (!_isReordering && _refreshDeferred)
			{
				_refreshDeferred = false;
				RebuildItems();
			}
		}
	}

	public bool IsNoInternet
	{
		get => _isNoInternet;
		set
		{
			_isNoInternet = value;
			RaisePropertyChanged(nameof(IsNoInternet));
		}
	}

	public bool IsEmpty
	{
		get => _isEmpty;
		private set
		{
			_isEmpty = value;
			RaisePropertyChanged(nameof(IsEmpty));
		}
	}

	public int UnfinishedCount
	{
		get => _unfinishedCount;
		private set
		{
			_unfinishedCount = value;
			RaisePropertyChanged(nameof(UnfinishedCount));
			RaisePropertyChanged(nameof(HasUnfinished));
			RaisePropertyChanged(nameof(IsPauseButtonEnabled));
		}
	}

	public bool HasUnfinished => _unfinishedCount > 0;

	public bool HasFailed
	{
		get => _hasFailed;
		private set
		{
			_hasFailed = value;
			RaisePropertyChanged(nameof(HasFailed));
		}
	}

	public void Start()
	{
		// Any handlers from an earlier Start are detached first, so each event is handled once.
		Stop();
		_service.AddChanged(OnDownloadServiceStateChanged);
		_service.AddTaskCompleted(OnDownloadServiceCompleted);
		_service.AddTaskStopped(OnDownloadServiceFailed);
		RebuildItems();
	}

	public void Stop()
	{
		_service.RemoveChanged(OnDownloadServiceStateChanged);
		_service.RemoveTaskCompleted(OnDownloadServiceCompleted);
		_service.RemoveTaskStopped(OnDownloadServiceFailed);
	}

	private void OnDownloadServiceStateChanged(object sender, EventArgs e)
	{
		InvokeOnDispatcher(StartRefresh);
	}

	private void OnDownloadServiceCompleted(TaskScheduler2 sender, IEventSource e)
	{
		InvokeOnDispatcher(() =>
		{
			_pendingBookIds.Remove(e.Id);
			StartRefresh();
		});
	}

	private void OnDownloadServiceFailed(TaskScheduler2 sender, IEventSource e)
	{
		InvokeOnDispatcher(() =>
		{
			_itemCache.Remove(e.Id);
			StartRefresh();
		});
	}

	private static void InvokeOnDispatcher(Action action)
	{
		var dispatcher = System.Windows.Application.Current?.Dispatcher;
		// Runs inline when there is no application dispatcher or when already on the UI thread.
		// Otherwise BeginInvoke queues it, and the event handler returns before the refresh runs.
		if (dispatcher == null || dispatcher.CheckAccess())
			action();
		else
			dispatcher.BeginInvoke(action);
	}

	public void RebuildItems()
	{
		var activeTasks = _service.GetActiveTasks();
		var pendingTasks = _service.GetPendingTasks();
		var failedTasks = _service.GetFinishedTasks();
		var entries = new List<(string BookId, IEventSource Task, DownloadState State)>();

		_pendingBookIds.RemoveAll(id => failedTasks.Any(task => task.Id == id));
		// Order matters: local ids come first, then active, pending and finished tasks, and the
		// first entry for a book id wins. A book that is both tracked locally and active therefore
		// shows as queued with no task.
		entries.AddRange(_pendingBookIds.Select(id => (id, (IEventSource)null, DownloadState.Queued)));
		entries.AddRange(activeTasks.Select(task => (task.Id, task, DownloadState.Started)));
		entries.AddRange(pendingTasks.Select(task => (task.Id, task, DownloadState.Queued)));
		entries.AddRange(failedTasks.Select(task => (task.Id, task, DownloadState.Failed)));

		var items = new List<DownloadItemViewModel>();
		foreach (var entry in entries)
		{
			if (items.Any(existing => existing.BookId == entry.BookId))
				continue;

			// A cached item is rebuilt when the task's type disagrees with its IsEpub, for example
			// when a page loader is replaced by an archive handler for the same book.
			if (!_itemCache.TryGetValue(entry.BookId, out var item)
				|| (entry.Task != null && item.IsEpub != (entry.Task is BookArchiveHandler)))
			{
				var book = _booksDataProvider.GetBook(entry.BookId);
				if (book == null)
					continue;

				var isEpub = entry.Task != null
					? entry.Task is BookArchiveHandler
					: "epub".Equals(book.FileType);
				item = new DownloadItemViewModel(book, isEpub);
				_itemCache[entry.BookId] = item;
			}

			item.UpdateTask(entry.Task, entry.State);
			items.Add(item);
		}

		// Items is cleared and refilled only when the sequence differs, which spares bound views a
		// reset on rebuilds that change nothing.
		if (!items.SequenceEqual(Items))
		{
			Items.Clear();
			foreach (var item in items)
				Items.Add(item);
		}

		// _hasDownloadable is set before the setters below raise IsPauseButtonEnabled, so bindings
		// read the new value.
		_hasDownloadable = items.Any(item => item.IsQueued || item.IsStarted);
		UnfinishedCount = items.Count(item => !item.IsFailed);
		HasFailed = failedTasks.Count > 0;
		IsEmpty = items.Count == 0;
		IsPaused = _service.IsPaused();
		// With three unfinished items the title becomes the translated queue name plus " (3)";
		// with none it has no count.
		Title = StringExtensions.Translate("DownloadQueue") + (UnfinishedCount > 0 ? string.Format(" ({0})", UnfinishedCount) : string.Empty);
	}

	public void PauseAll()
	{
		if (!_hasDownloadable)
			return;
		_service.PauseAll();
	}

	public void ResumeAll()
	{
		_service.ResumeAll();
	}

	public void CancelItem(DownloadItemViewModel item)
	{
		_service.RemoveTask(item.BookId);
	}

	public void EnqueueItemDownload(DownloadItemViewModel item)
	{
		var book = _booksDataProvider.GetBook(item.BookId);
		if (book == null)
			return;

		// Downloads go under <encoded database path>\<current user name>\, and the item's IsEpub
		// picks an archive handler or a page loader.
		var path = AppPaths.GetEncodedDatabasePath() + @"\" + _settingService.GetCurrentUser().UserName + @"\";
		IEventSource task;
		if (item.IsEpub)
			task = new BookArchiveHandler(book.BookID, _booksDataProvider, path);
		else
			task = new BookPageLoader(book.BookID, _booksDataProvider, path);
		_service.EnqueueTask(task, false);
	}

	public void RetryFailedItems()
	{
		foreach (var item in Items.Where(i => i.IsFailed).ToList())
			EnqueueItemDownload(item);
	}

	public void ClearFinishedItems()
	{
		_service.RemoveAllTasks();
	}

	public bool CanReorder(DownloadItemViewModel item, DownloadItemViewModel target)
	{
		// Only a queued item can move, and only onto a different item that is queued or started.
		return item != null
			&& target != null
			&& !ReferenceEquals(item, target)
			&& item.IsQueued
			&& (target.IsQueued || target.IsStarted);
	}

	public void ReorderItem(DownloadItemViewModel item, DownloadItemViewModel target)
	{
		if (!CanReorder(item, target))
			return;

		// Dropping onto a started download asks the scheduler to prioritize the item instead of
		// moving it by index.
		if (target.IsStarted)
		{
			_service.PrioritizeTask(item.BookId);
			return;
		}

		var pendingTasks = _service.GetPendingTasks();
		// The target's index among pending tasks becomes the destination. If the target is no
		// longer pending, FindIndex returns -1 and Math.Max turns it into 0, the front of the
		// queue.
		var index = Math.Max(0, pendingTasks.FindIndex(task => task.Id == target.BookId));
		_service.MoveTask(item.BookId, index);
	}

	private void StartRefresh()
	{
		if (_isReordering)
		{
			_refreshDeferred = true;
			return;
		}

		RebuildItems();
	}
}
