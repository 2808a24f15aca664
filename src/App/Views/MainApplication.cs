/*
 * Runs the WPF application: Main builds it, loads its markup and startup window, then runs it.
 * Startup hooks the dispatcher, app-domain and task-scheduler unhandled-exception events and
 * merges resource dictionaries. Each such exception is appended to a size-capped log file. A
 * dispatcher exception is also marked handled, keeping the app alive, unless startup has not
 * finished, the exception is critical, or it keeps recurring. SubscribeCoreEvents starts a theme
 * watcher whose static ViewChanged event reapplies the main window's theme, and exit unsubscribes
 * and ends the process.
 */
namespace App.Views {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    public sealed class MainApplication : System.Windows.Application {
        public ThemeWatcher Core;
        private ThemeMode currentTheme = App.Views.ThemeMode.Normal;

        public static System.EventHandler<ThemeWatcher.ThemeChangedEventArgs> ViewChanged;
        public static bool IsStarted;

        private string lastErrorKey;
        private int repeatCount;
        private DateTime lastErrorTime;
        private bool contentLoaded;


        private static readonly System.TimeSpan RepeatWindow = System.TimeSpan.FromSeconds(5);
        private static readonly object LogLock = new object();

        protected override void OnStartup(System.Windows.StartupEventArgs e) {
            base.OnStartup(e);

            DispatcherUnhandledException += this.OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += this.OnDomainUnhandledException;
            TaskScheduler.UnobservedTaskException += this.OnUnobservedTaskException;

            ResourceDictionaryLoader.MergeAllDictionaries();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            string reason = null;
            if (!IsStarted) reason = CallerCheck.anw(1061138279);
            else if (IsCriticalException(e.Exception)) reason = CallerCheck.anw(1061138281);
            else if (this.IsRepeatingException(e.Exception)) reason = CallerCheck.anw(1061138077);
            // Any reason leaves the exception unhandled so it ends the application; with no reason
            // it is swallowed and only logged.
            e.Handled = reason == null;
            WriteLog(reason == null ? CallerCheck.anw(1061138093) : CallerCheck.anw(1061138061) + reason + CallerCheck.anw(1061128357), e.Exception?.ToString());
        }

        private void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            WriteLog(CallerCheck.anw(1061138114), e.ExceptionObject?.ToString());
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e) {
            WriteLog(CallerCheck.anw(1061138148), e.Exception?.ToString());
            // Marking the exception observed stops the runtime from escalating it as an unobserved
            // task exception.
            e.SetObserved();
        }

        private static bool IsCriticalException(Exception exception) {
            if (exception == null) return false;
            if (exception is OutOfMemoryException || exception is System.Runtime.InteropServices.SEHException || exception is AccessViolationException) return true;
            // Recurses through every inner exception of an aggregate and down each InnerException
            // chain; a null ends the search with false.
            if (exception is AggregateException aggregate) return aggregate.InnerExceptions.Any(IsCriticalException);
            return IsCriticalException(exception.InnerException);
        }

        private bool IsRepeatingException(Exception exception) {
            string key = exception.GetType().FullName + CallerCheck.anw(1061137951) + exception.StackTrace;
            DateTime now = DateTime.Now;

            // Counting restarts for a different type and stack trace, or once more than 5 seconds
            // have passed since the first of the run. For example, the same error eleven times
            // between 0 s and 4 s gives a count of 11, which exceeds 10, while one more at 6 s
            // starts over at 1.
            if (key != this.lastErrorKey || now - this.lastErrorTime > RepeatWindow) {
                this.lastErrorKey = key;
                this.lastErrorTime = now;
                this.repeatCount = 0;
            }
            this.repeatCount++;
            return this.repeatCount > 10;
        }

        private static void WriteLog(string message, string details) {
            // Any failure while logging is swallowed, so the exception handlers themselves never
            // throw from here.
            try {
                // The lock serializes writers, because the domain and task events may be raised on
                // other threads.
                lock (LogLock) {
                    string folder = System.IO.Path.Combine(AppPaths.GetAppRoot(), CallerCheck.anw(1061137927));
                    Directory.CreateDirectory(folder);
                    string logPath = System.IO.Path.Combine(folder, CallerCheck.anw(1061137932));

                    // Past 1 MiB (1,048,576 bytes), the log is renamed to the backup name after
                    // any older backup is deleted, so at most two files are kept.
                    if (File.Exists(logPath) && new System.IO.FileInfo(logPath).Length > (1L << 20)) {
                        File.Delete(logPath + CallerCheck.anw(1061137980));
                        File.Move(logPath, logPath + CallerCheck.anw(1061137980));
                    }

                    string entry = string.Format(CallerCheck.anw(1061137953), DateTime.Now, message, AppPaths.AppVersion, Environment.NewLine, details ?? CallerCheck.anw(1061138021));
                    File.AppendAllText(logPath, entry);
                }
            } catch { }
        }

        public void SubscribeCoreEvents() {
            Core = new ThemeWatcher();
            currentTheme = Core.ReadThemeFromRegistry();
            Core.StartWatching();
            if (ViewChanged != null) {
                // Removing first avoids a second handler if this is called again; because
                // ViewChanged is static, it keeps this instance referenced until the handler is
                // removed.
                ViewChanged -= this.OnThemeChanged;
            }
            ViewChanged += this.OnThemeChanged;
        }

        private void OnThemeChanged(object sender, ThemeWatcher.ThemeChangedEventArgs e) {
            // The main window must be a MainWindow2, or the cast on the next line throws.
            currentTheme = e.GetSystemTheme();
            ((MainWindow2)System.Windows.Application.Current.MainWindow).ReapplyTheme();
        }

        protected override void OnExit(System.Windows.ExitEventArgs e) {
            base.OnExit(e);
            try {
                if (ViewChanged != null) {
                    ViewChanged -= this.OnThemeChanged;
                }
                System.Windows.Application.Current?.Shutdown();
                // Kill ends the process at once, and any exception on this exit path is ignored.
                Process.GetCurrentProcess()?.Kill();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// The contentLoaded flag makes repeated calls do nothing; StartupUri names the window that
        /// WPF opens once Run starts.
        /// </summary>
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            StartupUri = new Uri(CallerCheck.anw(1061137817), UriKind.Relative);
            Uri resourceLocator = new Uri(CallerCheck.anw(1061137843), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>
        /// WPF requires its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main() {
            MainApplication app = new MainApplication();
            app.InitializeComponent();
            app.Run();
        }
    }
}
