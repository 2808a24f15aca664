/*
 * Drives one book download and then opens a reader. StartDownload registers handlers with the
 * shared TaskScheduler2 and queues a job. OnTaskProgress, OnTaskFailed and OnTaskCompleted each
 * ignore any source whose Id differs from the current book's BookID. Completion or failure
 * unsubscribes, and retry calls StartDownload again with the stored book and library name.
 */
using valtara.Business.MyBook.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
	public sealed partial class DownloadPage : Page
	{
		private readonly IAsyncOperations hostProvider;

		private readonly IBookRepository bookRepository;

		private readonly TaskScheduler2 taskScheduler;

		private readonly bool replaceHistory;

		private Book book;

		private string libraryName;

		/// <summary>
		/// Services are fetched before InitializeComponent, so they exist before any XAML-wired
		/// handler can run.
		/// </summary>
		public DownloadPage(bool replaceHistory = false)
		{
			hostProvider = ServiceRegistry.GetHostProvider();
			bookRepository = ServiceRegistry.GetAccountProvider();
			taskScheduler = TaskScheduler2.GetInstance();
			this.replaceHistory = replaceHistory;
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			((MainWindow2)Application.Current.MainWindow).SetTheme(TextColorScheme.LINK);
			// RemoveBackEntry drops the newest back-stack entry, so going back from here skips the
			// page that opened this one.
			if (replaceHistory)
			{
				base.NavigationService.RemoveBackEntry();
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			UnsubscribeEvents();
		}

		public void StartDownload(Book newBook, string sourceName)
		{
			// Offline, the book and source are still stored so OnRetryClick can restart with them,
			// and the action button replaces the progress bar.
			if (!ConnectionChecker.IsConnected())
			{
				book = newBook;
				libraryName = sourceName;
				actionButton.Visibility = Visibility.Visible;
				progressBar.Visibility = Visibility.Hidden;
				statusText.Text = StringExtensions.Translate(CallerCheck.anw(1061117469)) + CallerCheck.anw(1061117524);
				return;
			}
			actionButton.Visibility = Visibility.Hidden;
			progressBar.Visibility = Visibility.Visible;
			// OnTaskProgress is registered through AddTaskFailed and OnTaskFailed through
			// AddTaskStopped; UnsubscribeEvents removes exactly these pairs, so both places must
			// change together.
			taskScheduler.AddTaskCompleted(OnTaskCompleted);
			taskScheduler.AddTaskFailed(OnTaskProgress);
			taskScheduler.AddTaskStopped(OnTaskFailed);
			// Any task queued for the previous book is removed before the field is overwritten, so
			// a restart replaces the old job instead of running two.
			if (book != null)
			{
				taskScheduler.RemoveTask(book.BookID);
			}
			statusText.Text = StringExtensions.Translate(CallerCheck.anw(1061142085)) + CallerCheck.anw(1061117524);
			book = newBook;
			libraryName = sourceName;
			titleText.Text = newBook.BookName;
			// The header is the encoded database path and the current user's name, each followed
			// by the same separator, and is passed to whichever job is built below.
			string header = AppPaths.GetEncodedDatabasePath() + CallerCheck.anw(1061127968) + hostProvider.GetCurrentUser().UserName + CallerCheck.anw(1061127968);
			IEventSource listener;
			// The source name picks the job type; the same key comparison in OnTaskCompleted picks
			// the matching reader.
			if (CallerCheck.anw(1061145003).Equals(sourceName))
			{
				listener = new BookArchiveHandler(newBook.BookID, bookRepository, header);
			}
			else
			{
				listener = new BookPageLoader(newBook.BookID, bookRepository, header);
			}
			taskScheduler.AddTask(listener, true);
		}

		/// <summary>
		/// Filters scheduler events down to this page's book; false when either side is null.
		/// </summary>
		private bool IsCurrentBook(IEventSource source)
		{
			if (book != null && source != null)
			{
				return source.Id == book.BookID;
			}
			return false;
		}

		private void OnTaskProgress(TaskScheduler2 sender, IEventSource source)
		{
			if (!IsCurrentBook(source))
			{
				return;
			}
			DownloadJob downloadJob = source as DownloadJob;
			// Bytes are turned into megabytes by dividing by 1024 twice, e.g. 3,145,728 bytes
			// gives 3.0.
			double num = (double)(downloadJob.GetProgressBytes() + downloadJob.GetCompletedBytes()) / 1024.0 / 1024.0;
			double num2 = (double)downloadJob.GetTotalBytes() / 1024.0 / 1024.0;
			statusText.Text = StringExtensions.Translate(CallerCheck.anw(1061136175)) + CallerCheck.anw(1061117530) + num.ToString(CallerCheck.anw(1061117519)) + CallerCheck.anw(1061137075) + num2.ToString(CallerCheck.anw(1061117519)) + CallerCheck.anw(1061117556);
			// Fractional progress is scaled by 1000 and truncated, e.g. 0.4567 becomes 456.
			progressBar.Value = (int)(source.Progress * 1000f);
		}

		private void OnTaskFailed(TaskScheduler2 sender, IEventSource source)
		{
			// Handlers stay attached for other terminal states; only FAILED shows the retry
			// button.
			if (IsCurrentBook(source) && source.DownloadStatus == ReadingState.FAILED)
			{
				UnsubscribeEvents();
				progressBar.Visibility = Visibility.Hidden;
				actionButton.Visibility = Visibility.Visible;
				statusText.Text = StringExtensions.Translate(CallerCheck.anw(1061117561));
			}
		}

		private void OnTaskCompleted(TaskScheduler2 sender, IEventSource source)
		{
			if (!IsCurrentBook(source))
			{
				return;
			}
			// Unsubscribing first means no later scheduler event reaches this page while it
			// navigates away.
			UnsubscribeEvents();
			try
			{
				if (libraryName.Equals(CallerCheck.anw(1061145003)))
				{
					ReaderPage readerPage = new ReaderPage(bookRepository.GetViewerOptions(book.BookID, replaceHistory), true);
					((MainWindow2)Application.Current.MainWindow).contentFrame.NavigationService.Navigate(readerPage);
				}
				else if (book.PackSize <= 0)
				{
					// A PackSize of zero or less has nothing to read, so the user is told and sent
					// back.
					MessageBox.Show(StringExtensions.Translate(CallerCheck.anw(1061135247)));
					NavigationService.GoBack();
				}
				else
				{
					ReaderPage2 readerPage2 = new ReaderPage2(new ReaderState2(book.BookID, replaceHistory), true);
					((MainWindow2)Application.Current.MainWindow).contentFrame.NavigationService.Navigate(readerPage2);
				}
			}
			catch (Exception ex)
			{
				// The repository's copy of the book is reported when it can be found; otherwise
				// the in-memory book is used.
				Book reportBook = bookRepository.GetBook(book?.BookID ?? "") ?? book;
				((MainWindow2)Application.Current.MainWindow).ReportError(reportBook, ex, CallerCheck.anw(1061117336) + libraryName + CallerCheck.anw(1061128357));
				// Going back is attempted only when the page is still hosted and has history, so
				// an error during navigation does not throw again.
				if (NavigationService != null && NavigationService.CanGoBack)
				{
					NavigationService.GoBack();
				}
			}
		}

		private void OnBackClick(object sender, RoutedEventArgs e)
		{
			UnsubscribeEvents();
			if (taskScheduler != null)
			{
				// Stops the scheduler job for the current book so it does not keep running after
				// the page is left.
				taskScheduler.RemoveTask(book.BookID);
			}
			NavigationService.GoBack();
		}

		private void UnsubscribeEvents()
		{
			taskScheduler.RemoveTaskCompleted(OnTaskCompleted);
			taskScheduler.RemoveTaskFailed(OnTaskProgress);
			taskScheduler.RemoveTaskStopped(OnTaskFailed);
		}

		private void OnRetryClick(object sender, RoutedEventArgs e)
		{
			if (ConnectionChecker.IsConnected())
			{
				StartDownload(book, libraryName);
				return;
			}
			// Still offline: a dialog is shown and the stored book stays in place for another
			// retry.
			MessageDialog messageDialog = new MessageDialog(CallerCheck.anw(1061100951), CallerCheck.anw(1061100037));
			messageDialog.SetWidth(280);
			messageDialog.Owner = Window.GetWindow(this);
			messageDialog.ShowDialog();
		}
	}
}
