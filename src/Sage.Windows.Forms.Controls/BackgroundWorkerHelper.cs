/*
 * Runs caller-supplied work on a BackgroundWorker and identifies each run by a Guid cookie instead
 * of by the worker object. DoWorkAsync creates a worker and records the caller's handlers, parent
 * control and controls to disable in a BackgroundWorkerInfo. It registers both under a shared lock
 * in two static dictionaries, then shows the AppStarting cursor, disables the controls and starts
 * the worker. The private OnDoWork, OnProgressChanged and OnRunWorkerCompleted look up that info
 * and forward each event with the cookie as sender, so the work code passes the cookie back to
 * ReportProgress, IsCancellationPending or CancelWorkAsync. Completion restores the cursor and
 * controls, calls the completed handler, and only then unregisters the cookie.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Provides a simple way to call BackgroundWorker without having to
    /// call the constructor of BackgroundWorker and setup delegates.
    /// </summary>
    public static class BackgroundWorkerHelper
    {
        #region Public Methods

        /// <summary>
        /// No progress handler is given here, so the worker does not report progress. Calling
        /// ReportProgress with this cookie makes BackgroundWorker throw InvalidOperationException.
        /// </summary>
        public static Guid DoWorkAsync(
            Control parent, DoWorkEventHandler doWorkEventHandler,
            Object threadFunctionArgument)
        {
            return DoWorkAsync(
                parent, doWorkEventHandler, threadFunctionArgument,
                null, null);
        }

        public static Guid DoWorkAsync(
            Control parent, DoWorkEventHandler doWorkEventHandler,
            Object threadFunctionArgument,
            RunWorkerCompletedEventHandler runWorkerCompletedEventHandler)
        {
            return DoWorkAsync(
                parent, doWorkEventHandler, threadFunctionArgument,
                runWorkerCompletedEventHandler, null);
        }

        public static Guid DoWorkAsync(
            Control parent, DoWorkEventHandler doWorkEventHandler,
            Object threadFunctionArgument,
            RunWorkerCompletedEventHandler runWorkerCompletedEventHandler,
            ProgressChangedEventHandler progressChangedEventHandler)
        {
            // Passes an empty read-only list, so the main overload's loops over the controls run
            // zero times. Passing null directly to the main overload would throw in its foreach.
            return DoWorkAsync(
                parent, doWorkEventHandler, threadFunctionArgument,
                runWorkerCompletedEventHandler, progressChangedEventHandler,
                new List<Control>().AsReadOnly() );
        }

        public static Guid DoWorkAsync(
            Control parent, DoWorkEventHandler doWorkEventHandler,
            Object threadFunctionArgument,
            RunWorkerCompletedEventHandler runWorkerCompletedEventHandler,
            ProgressChangedEventHandler progressChangedEventHandler,
            ReadOnlyCollection<Control> controlsToDisableDuringWork)
        {
            // This guid allows each background operation to be cancelled individually.
            Guid cookie = Guid.NewGuid();

            BackgroundWorker newBackgroundWorker = new BackgroundWorker();

            newBackgroundWorker.WorkerSupportsCancellation = true;
            // Progress reporting is enabled only when a progress handler is given. Cancellation is
            // always enabled, so CancelWorkAsync works for every cookie.
            newBackgroundWorker.WorkerReportsProgress
                = (progressChangedEventHandler != null);
            // All workers share the same three static handlers, which tell workers apart by
            // looking the sender up in _backgroundWorkers.
            newBackgroundWorker.DoWork += OnDoWork;
            newBackgroundWorker.ProgressChanged += OnProgressChanged;
            newBackgroundWorker.RunWorkerCompleted += OnRunWorkerCompleted;

            BackgroundWorkerInfo newBackgroundWorkerInfo
                = new BackgroundWorkerInfo(
                    cookie, parent,
                    doWorkEventHandler, progressChangedEventHandler,
                    runWorkerCompletedEventHandler,
                    controlsToDisableDuringWork);

            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                // Registration finishes before RunWorkerAsync below, so OnDoWork on the worker
                // thread always finds the info for its sender. A fresh worker object and a new
                // Guid keep Dictionary.Add from meeting a duplicate key.
                _backgroundWorkers.Add(newBackgroundWorker,
                                       newBackgroundWorkerInfo);
                _backgroundWorkersByCookie.Add(cookie, newBackgroundWorker);
            }

            // Show wait cursor
            if (parent != null)
            {
                // The cursor goes on the top-level form when there is one, so the whole window
                // shows it. A parent not yet placed on a form gets the cursor itself.
                // OnRunWorkerCompleted makes the same choice when restoring Cursors.Default.
                if (parent.TopLevelControl != null)
                {
                    parent.TopLevelControl.Cursor = Cursors.AppStarting;
                }
                else
                {
                    parent.Cursor = Cursors.AppStarting;
                }
            }

            // Disable controls active during work
            foreach (Control control in controlsToDisableDuringWork)
            {
                // These controls are set back to Enabled = true in OnRunWorkerCompleted, whatever
                // their state was before this call.
                control.Enabled = false;
            }

            // DoWorkAsync on another thread
            newBackgroundWorker.RunWorkerAsync(threadFunctionArgument);

            // Return Guid cookie allows each background operation to be
            // cancelled individually.
            return cookie;
        }

        /// <summary>
        /// Only requests cancellation by setting CancellationPending. The work code has to poll it
        /// through IsCancellationPending and set e.Cancel to stop. Unknown or finished cookies are
        /// ignored.
        /// </summary>
        public static void CancelWorkAsync(Guid cookie)
        {
            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                if (_backgroundWorkersByCookie.ContainsKey(cookie))
                {
                    _backgroundWorkersByCookie[cookie].CancelAsync();
                }
            }
        }

        public static void ReportProgress(Guid cookie, int percentProgress)
        {
            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                // Unlike CancelWorkAsync, an unknown or already completed cookie throws
                // KeyNotFoundException here. The progress event is raised on the thread that
                // started the worker when that thread has a Windows Forms synchronization context.
                _backgroundWorkersByCookie[cookie].ReportProgress(
                    percentProgress);
            }
        }

        public static void ReportProgress(
            Guid cookie, int percentProgress, object userState)
        {
            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                // Same rules as the two-argument form. userState reaches the progress handler
                // through ProgressChangedEventArgs.UserState.
                _backgroundWorkersByCookie[cookie].ReportProgress(
                    percentProgress, userState);
            }
        }

        public static bool IsCancellationPending(Guid cookie)
        {
            // Declare the return variable here so it can be set from
            // within the lock block below.
            bool cancellationPending = false;

            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                // Returns false for an unknown or already removed cookie.
                if (_backgroundWorkersByCookie.ContainsKey(cookie))
                {
                    cancellationPending =
                        _backgroundWorkersByCookie[cookie].CancellationPending;
                }
            }

            return cancellationPending;
        }

        public static bool IsAsyncWorkRunning(Guid cookie)
        {
            // Declare the return variable here so it can be set from
            // within the lock block below.
            bool asyncWorkRunning = false;

            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                // True from DoWorkAsync until OnRunWorkerCompleted unregisters the cookie. That
                // happens after the completion handler returns, so inside that handler this still
                // reports true.
                asyncWorkRunning = _backgroundWorkersByCookie.ContainsKey(cookie);
            }

            return asyncWorkRunning;
        }

        #endregion

        #region Event Handlers

        private static BackgroundWorkerInfo GetBackgroundWorkerInfo
            (BackgroundWorker backgroundWorker)
        {
            // Declare the return variable here so that it can be set
            // from within the lock statement.
            BackgroundWorkerInfo backgroundWorkerInfo = null;

            lock (_syncRoot)
            {
                // The indexer throws KeyNotFoundException for an unregistered worker. Every worker
                // reaching these handlers was registered before it started.
                backgroundWorkerInfo = _backgroundWorkers[backgroundWorker];
            }

            return backgroundWorkerInfo;
        }

        private static void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Trigger call back to registered DoWorkEventHandler
            BackgroundWorkerInfo backgroundWorkerInfo
                = GetBackgroundWorkerInfo(sender as BackgroundWorker);
            // Runs on the worker thread. The caller's handler gets the same event args, so
            // e.Argument carries threadFunctionArgument and anything put in e.Result reaches the
            // completion handler.
            if (backgroundWorkerInfo.DoWorkEventHandler != null)
            {
                backgroundWorkerInfo.DoWorkEventHandler(
                    backgroundWorkerInfo.Cookie, e);
            }
        }

        private static void OnProgressChanged(
            object sender, ProgressChangedEventArgs e)
        {
            // Trigger call back to registered ProgressChangedEventHandler
            BackgroundWorkerInfo backgroundWorkerInfo
                = GetBackgroundWorkerInfo(sender as BackgroundWorker);
            if (backgroundWorkerInfo.ProgressChangedEventHandler != null)
            {
                // The cookie replaces the worker as sender, so the caller's progress handler
                // identifies the run by its Guid.
                backgroundWorkerInfo.ProgressChangedEventHandler(
                    backgroundWorkerInfo.Cookie, e);
            }
        }

        private static void OnRunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            // Restore Normal Cursor
            BackgroundWorkerInfo backgroundWorkerInfo
                = GetBackgroundWorkerInfo(sender as BackgroundWorker);
            // Restores the cursor using the same top-level-or-parent choice as DoWorkAsync.
            if (backgroundWorkerInfo.Parent != null)
            {
                if (backgroundWorkerInfo.Parent.TopLevelControl != null)
                {
                    backgroundWorkerInfo.Parent.TopLevelControl.Cursor
                        = Cursors.Default;
                }
                else
                {
                    backgroundWorkerInfo.Parent.Cursor = Cursors.Default;
                }
            }

            // Enable Controls
            foreach (Control control
                in backgroundWorkerInfo.ControlsToDisableDuringWork)
            {
                control.Enabled = true;
            }

            // Trigger call back to registered RunWorkerCompletedEventHandler
            if (backgroundWorkerInfo.RunWorkerCompletedEventHandler != null)
            {
                // The caller's handler reads e.Error, e.Cancelled and e.Result produced by the
                // work, together with the cookie of this run.
                backgroundWorkerInfo.RunWorkerCompletedEventHandler(
                    backgroundWorkerInfo.Cookie, e);
            }

            // Need to protect _backgroundWorkersByCookie and
            // _backgroundWorkers as multiple instances of BackgroundWorker
            // could be running.
            lock (_syncRoot)
            {
                // Remove background worker and info as no longer needed.
                _backgroundWorkers.Remove(sender as BackgroundWorker);
                // After removal the cookie is unknown. CancelWorkAsync does nothing,
                // IsCancellationPending and IsAsyncWorkRunning return false, and ReportProgress
                // throws.
                _backgroundWorkersByCookie.Remove(backgroundWorkerInfo.Cookie);
            }
        }

        #endregion

        #region Private Class

        /// <summary>
        /// Read-only record of one run's caller data, looked up by worker in the event handlers.
        /// Every field is set once in the constructor and only read afterwards.
        /// </summary>
        private sealed class BackgroundWorkerInfo
        {
            #region Private Fields

            private Guid _cookie;
            private Control _parent;
            private DoWorkEventHandler _doWorkEventHandler;
            private ProgressChangedEventHandler _progressChangedEventHandler;
            private RunWorkerCompletedEventHandler _runWorkerCompletedEventHandler;
            private ReadOnlyCollection<Control> _controlsToDisableDuringWork;

            #endregion

            #region Constructors

            public BackgroundWorkerInfo(
                Guid cookie,
                Control parent,
                DoWorkEventHandler doWorkEventHandler,
                ProgressChangedEventHandler progressChangedEventHandler,
                RunWorkerCompletedEventHandler runWorkerCompletedEventHandler,
                ReadOnlyCollection<Control> controlsToDisableDuringWork)
            {
                _cookie = cookie;
                _parent = parent;
                _doWorkEventHandler = doWorkEventHandler;
                _progressChangedEventHandler = progressChangedEventHandler;
                _runWorkerCompletedEventHandler =
                    runWorkerCompletedEventHandler;
                _controlsToDisableDuringWork =
                    controlsToDisableDuringWork;
            }

            #endregion

            #region Properties

            public Guid Cookie
            {
                get
                {
                    return _cookie;
                }
            }

            public Control Parent
            {
                get
                {
                    return _parent;
                }
            }

            public DoWorkEventHandler DoWorkEventHandler
            {
                get
                {
                    return _doWorkEventHandler;
                }
            }

            public ProgressChangedEventHandler ProgressChangedEventHandler
            {
                get
                {
                    return _progressChangedEventHandler;
                }
            }

            public RunWorkerCompletedEventHandler RunWorkerCompletedEventHandler
            {
                get
                {
                    return _runWorkerCompletedEventHandler;
                }
            }

            public ReadOnlyCollection<Control> ControlsToDisableDuringWork
            {
                get
                {
                    return _controlsToDisableDuringWork;
                }
            }

            #endregion
        }

        #endregion

        #region Private Fields

        // This synchronizes access to _backgroundWorkers and _backgroundWorkersByCookie
        private static object _syncRoot = new object();

        // This allows the work to be canceled by the consumer
        private static Dictionary<Guid,BackgroundWorker>
            _backgroundWorkersByCookie
                = new Dictionary<Guid,BackgroundWorker>();

        // This is used to hold info about worker so that it can be retrieved in event handlers
        private static Dictionary<BackgroundWorker,BackgroundWorkerInfo>
            _backgroundWorkers
                = new Dictionary<BackgroundWorker,BackgroundWorkerInfo>();

        #endregion
    }
}
