// Part of the Mono.Android stand-in: the host that plays the Android system (the device's OS and its activity
// manager) for the app off-device. It keeps the UI thread, the activity stack, the pop-up messages and where the
// app's resources live.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Views;

namespace Android.App
{
    /// <summary>Stage of an activity's lifecycle, reported by <see cref="AndroidHost.Lifecycle"/>.</summary>
    public enum ActivityStage
    {
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    /// <summary>A message the app showed to the user: a toast, an alert dialog or an AndHUD pop-up.</summary>
    public class PopupMessage
    {
        /// <summary>"Toast", "Alert", "Progress" (sticky HUD), "Success" or "Error".</summary>
        public string Kind { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        /// <summary>Button labels of an alert dialog (positive, negative, neutral), empty otherwise.</summary>
        public IList<string> Buttons { get; set; } = new List<string>();

        /// <summary>True while the pop-up is on screen (a sticky HUD until dismissed, a dialog until a button).</summary>
        public bool IsOpen { get; set; }

        public DateTime Time { get; set; } = DateTime.Now;

        internal Action<int> OnButton;

        public override string ToString()
        {
            return Kind + ": " + (string.IsNullOrEmpty(Title) ? "" : Title + " - ") + Text;
        }
    }

    /// <summary>
    /// Plays the Android system for the app: one UI thread (with a SynchronizationContext, so awaits in UI code come
    /// back to it), the activity stack with its lifecycle, the layout resources and assets of the app, and the
    /// pop-up messages. Everything that touches activities or views runs on the UI thread; call
    /// <see cref="Invoke(Action)"/> from the outside.
    /// </summary>
    public static class AndroidHost
    {
        static readonly object gate = new object();
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<PopupMessage> popups = new List<PopupMessage>();
        static readonly List<Exception> crashes = new List<Exception>();
        static Application application;
        static string resourceRoot;
        static string dataDirectory;

        // ---------------------------------------------------------------- settings

        /// <summary>
        /// Folder holding the app's Resources/ (layout, drawable, values) and Assets/ folders; default: the
        /// application's base directory when it has a Resources folder, else the current directory.
        /// </summary>
        public static string ResourceRoot
        {
            get
            {
                if (resourceRoot != null)
                    return resourceRoot;
                var baseDir = AppContext.BaseDirectory;
                if (!string.IsNullOrEmpty(baseDir) && System.IO.Directory.Exists(System.IO.Path.Combine(baseDir, "Resources")))
                    return baseDir;
                return System.IO.Directory.GetCurrentDirectory();
            }
            set { resourceRoot = value; Android.Content.Res.ResourceTable.Reset(); }
        }

        /// <summary>The app's Resource class (with nested Layout, Id, Drawable, ...). When unset, it is looked up in
        /// <see cref="AppAssembly"/> as the type named "Resource" that has a nested "Layout" class.</summary>
        public static Type ResourceClass { get; set; }

        /// <summary>The app's assembly; set by <see cref="Launch(Type)"/> from the activity type when unset.</summary>
        public static Assembly AppAssembly { get; set; }

        /// <summary>The app's private data folder (Context.FilesDir, secure storage file); default the user's
        /// personal folder, as Environment.SpecialFolder.Personal is on the device.</summary>
        public static string DataDirectory
        {
            get { return dataDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
            set { dataDirectory = value; }
        }

        /// <summary>Folder standing for the public external storage (Downloads and so on); default DataDirectory/external.</summary>
        public static string ExternalStorageDirectory { get; set; }

        public static int ScreenWidth { get; set; } = 1280;

        public static int ScreenHeight { get; set; } = 800;

        public static float Density { get; set; } = 1f;

        /// <summary>Value of Android.OS.Build.Product; "sdk" (an emulator) by default.</summary>
        public static string Product { get; set; } = "sdk";

        /// <summary>BSSID the Wi-Fi manager reports and whether Wi-Fi is connected.</summary>
        public static string WifiBssid { get; set; } = "02:00:00:00:00:00";

        public static bool WifiConnected { get; set; } = true;

        /// <summary>Version name the package manager reports for the app's package.</summary>
        public static string VersionName { get; set; } = "1.0";

        public static Application Application
        {
            get
            {
                lock (gate)
                {
                    return application ?? (application = new Application());
                }
            }
            set { application = value; }
        }

        // ---------------------------------------------------------------- UI thread

        static readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue =
            new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
        static Thread uiThread;
        static UiSynchronizationContext uiContext;
        static int busy;
        static int pendingWork;

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Enqueue(d, state);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                    d(state);
                else
                    Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        static void EnsureUiThread()
        {
            if (uiThread != null)
                return;
            lock (gate)
            {
                if (uiThread != null)
                    return;
                uiContext = new UiSynchronizationContext();
                var t = new Thread(Loop) { IsBackground = true, Name = "Android UI thread" };
                t.Start();
                uiThread = t;
            }
        }

        static void Enqueue(SendOrPostCallback d, object state)
        {
            EnsureUiThread();
            queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(uiContext);
            foreach (var item in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref busy);
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    ReportCrash(e);
                }
                finally
                {
                    Interlocked.Decrement(ref busy);
                }
            }
        }

        /// <summary>The SynchronizationContext of the UI thread.</summary>
        public static SynchronizationContext UiContext
        {
            get { EnsureUiThread(); return uiContext; }
        }

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        /// <summary>Queues an action on the UI thread (as Handler.Post / Activity.RunOnUiThread from another thread).</summary>
        public static void Post(Action action)
        {
            Enqueue(_ => action(), null);
        }

        /// <summary>Runs an action on the UI thread and waits for it; an exception it throws is thrown here.</summary>
        public static void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        /// <summary>Runs a function on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(_ =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                throw new TargetInvocationException(error.Message, error);
            return result;
        }

        /// <summary>Marks outside work in progress (an HTTP request, a timer) so WaitForIdle waits for it.</summary>
        public static void BeginWork() => Interlocked.Increment(ref pendingWork);

        public static void EndWork() => Interlocked.Decrement(ref pendingWork);

        static long PendingThreadPoolItems()
        {
            var p = typeof(ThreadPool).GetProperty("PendingWorkItemCount", BindingFlags.Public | BindingFlags.Static);
            return p == null ? 0 : Convert.ToInt64(p.GetValue(null));
        }

        static int fewestBusyEver = int.MaxValue;

        static int BusyThreadPoolThreads()
        {
            int maxWorkers, maxIo, freeWorkers, freeIo;
            ThreadPool.GetMaxThreads(out maxWorkers, out maxIo);
            ThreadPool.GetAvailableThreads(out freeWorkers, out freeIo);
            int busyWorkers = maxWorkers - freeWorkers;
            if (Thread.CurrentThread.IsThreadPoolThread)
                busyWorkers--;
            return busyWorkers;
        }

        /// <summary>
        /// Waits until the app is quiet for <paramref name="quietMilliseconds"/>: the UI queue empty and the UI loop
        /// idle, no HTTP request in flight (or other BeginWork), no thread-pool item queued, and no more thread-pool
        /// threads busy than the fewest ever seen (or, after the first 2 s, than the fewest seen during this wait), so
        /// threads blocked for good or a server's timers in the same process do not count, while a Task.Run of the app does.
        /// Returns false when <paramref name="timeoutMilliseconds"/> passed first.
        /// </summary>
        public static bool WaitForIdle(int quietMilliseconds = 250, int timeoutMilliseconds = 60000)
        {
            EnsureUiThread();
            var start = DateTime.UtcNow;
            var quietSince = DateTime.UtcNow;
            int fewestBusy = int.MaxValue;
            while ((DateTime.UtcNow - start).TotalMilliseconds < timeoutMilliseconds)
            {
                Thread.Sleep(20);
                bool appQuiet = queue.Count == 0 && Volatile.Read(ref busy) == 0 && Volatile.Read(ref pendingWork) <= 0
                    && PendingThreadPoolItems() == 0;
                int busyPool = BusyThreadPoolThreads();
                fewestBusy = Math.Min(fewestBusy, busyPool);
                fewestBusyEver = Math.Min(fewestBusyEver, busyPool);
                bool poolQuiet = busyPool <= Math.Max(0, fewestBusyEver)
                    || ((DateTime.UtcNow - start).TotalMilliseconds > 2000 && busyPool <= fewestBusy);
                if (!appQuiet || !poolQuiet)
                    quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMilliseconds)
                    return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- crashes

        /// <summary>Raised with an exception that reached the UI thread's loop unhandled (the app would crash on a device).</summary>
        public static event EventHandler<Android.Runtime.RaiseThrowableEventArgs> Crashed;

        /// <summary>Exceptions that reached the UI loop unhandled, oldest first.</summary>
        public static IList<Exception> Crashes
        {
            get { lock (gate) return crashes.ToList(); }
        }

        static readonly List<Exception> raised = new List<Exception>();

        /// <summary>Every exception that reached the UI loop, also those an UnhandledExceptionRaiser handler marked
        /// handled (the app logs and swallows them), oldest first.</summary>
        public static IList<Exception> RaisedExceptions
        {
            get { lock (gate) return raised.ToList(); }
        }

        internal static void ReportCrash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            lock (gate)
                raised.Add(e);
            var args = new Android.Runtime.RaiseThrowableEventArgs(e);
            Android.Runtime.AndroidEnvironment.Raise(args);
            if (args.Handled)
                return;
            lock (gate)
                crashes.Add(e);
            Crashed?.Invoke(null, args);
        }

        // ---------------------------------------------------------------- activities

        /// <summary>Raised on the UI thread at each lifecycle stage of each activity (for activity trackers).</summary>
        public static event Action<Activity, ActivityStage> Lifecycle;

        /// <summary>Raised when an intent names no activity of the app (a viewer, a chooser): the host records it.</summary>
        public static event Action<Intent> ExternalActivityStarted;

        static readonly List<Intent> externalIntents = new List<Intent>();

        /// <summary>Intents that named no activity of the app (opening a PDF viewer, a share chooser), oldest first.</summary>
        public static IList<Intent> ExternalIntents
        {
            get { lock (gate) return externalIntents.ToList(); }
        }

        internal static void RaiseLifecycle(Activity activity, ActivityStage stage)
        {
            Lifecycle?.Invoke(activity, stage);
        }

        /// <summary>The activity stack, bottom first (finished activities are removed).</summary>
        public static IList<Activity> Activities
        {
            get { lock (gate) return stack.ToList(); }
        }

        /// <summary>The activity on top of the stack (the screen shown), or null.</summary>
        public static Activity CurrentActivity
        {
            get { lock (gate) return stack.Count == 0 ? null : stack[stack.Count - 1]; }
        }

        /// <summary>The activity that gets the keys: the current activity, or the current tab's activity inside a TabActivity.</summary>
        public static Activity FocusedActivity
        {
            get
            {
                var a = CurrentActivity;
                while (a is TabActivity tab && tab.CurrentChild != null)
                    a = tab.CurrentChild;
                return a;
            }
        }

        /// <summary>The content view tree of the current activity (null when none).</summary>
        public static View CurrentContentView => CurrentActivity?.ContentView;

        /// <summary>Finds the activity class marked [Activity(MainLauncher = true)] in the assembly.</summary>
        public static Type FindMainLauncher(Assembly assembly)
        {
            return assembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
        }

        /// <summary>Launches the app: starts its MainLauncher activity and waits until the app is idle.</summary>
        public static Activity LaunchMainLauncher(Assembly assembly)
        {
            // A new run of the app: threads that an earlier run in this process left blocked are the process's own.
            fewestBusyEver = int.MaxValue;
            var type = FindMainLauncher(assembly);
            if (type == null)
                throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + assembly.GetName().Name);
            return Launch(type);
        }

        /// <summary>Starts an activity of the given type as the launcher would, and returns it once resumed.</summary>
        public static Activity Launch(Type activityType)
        {
            if (AppAssembly == null)
                AppAssembly = activityType.Assembly;
            var intent = new Intent(Application, activityType);
            intent.AddFlags(ActivityFlags.NewTask);
            return Invoke(() => StartNow(null, intent));
        }

        /// <summary>Starts an activity for the intent; called by Context.StartActivity. The start is queued on the
        /// UI thread, as on Android.</summary>
        public static void StartActivity(Context from, Intent intent)
        {
            if (intent == null)
                throw new ArgumentNullException(nameof(intent));
            Post(() => StartNow(from, intent));
        }

        static Activity StartNow(Context from, Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                lock (gate)
                    externalIntents.Add(intent);
                ExternalActivityStarted?.Invoke(intent);
                AddPopup(new PopupMessage { Kind = "Intent", Text = intent.Describe() });
                return null;
            }

            var previous = CurrentActivity;
            if (previous != null)
            {
                previous.PerformWindowFocusChanged(false);
                previous.PerformPause();
            }

            var activity = CreateActivity(type, intent, null);
            lock (gate)
                stack.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
            }

            if (previous != null)
            {
                previous.PerformStop();
                if (previous.NoHistory && !previous.IsFinishing)
                    previous.Finish();
            }

            if (!activity.IsFinishing)
                PostFocus(activity);
            return activity;
        }

        /// <summary>The window gets focus later, as on Android: queued, and given only if the activity is then still the
        /// top one and not finishing.</summary>
        static void PostFocus(Activity activity)
        {
            Post(() =>
            {
                if (CurrentActivity == activity && !activity.IsFinishing && !activity.HasWindowFocus)
                    activity.PerformWindowFocusChanged(true);
            });
        }

        internal static Activity CreateActivity(Type type, Intent intent, Activity parent)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.ParentActivity = parent;
            activity.Title = type.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Select(a => a.Label).FirstOrDefault() ?? type.Name;
            activity.NoHistory = (intent.Flags & ActivityFlags.NoHistory) != 0
                || type.GetCustomAttributes(typeof(ActivityAttribute), true).Cast<ActivityAttribute>().Any(a => a.NoHistory);
            return activity;
        }

        /// <summary>Removes a finishing activity from the stack and brings back the one below it.</summary>
        internal static void CompleteFinish(Activity activity)
        {
            bool wasTop;
            lock (gate)
            {
                if (!stack.Contains(activity))
                    return;
                wasTop = stack[stack.Count - 1] == activity;
                stack.Remove(activity);
            }

            if (wasTop)
            {
                activity.PerformWindowFocusChanged(false);
                activity.PerformPause();
                var below = CurrentActivity;
                if (below != null)
                {
                    below.PerformRestart();
                    below.PerformStart();
                    below.PerformResume();
                }
                activity.PerformStop();
                activity.PerformDestroy();
                if (below != null)
                    PostFocus(below);
            }
            else
            {
                activity.PerformStop();
                activity.PerformDestroy();
            }
        }

        /// <summary>Lays out the window of the activity (of its top-level parent for a tab's activity) at the screen
        /// size, so views get sizes (Width, Height).</summary>
        public static void LayoutActivity(Activity activity)
        {
            var top = activity;
            while (top.ParentActivity != null)
                top = top.ParentActivity;
            top.DecorView.Layout(0, 0, ScreenWidth, ScreenHeight);
        }

        /// <summary>Lays out the current activity's window again (after views were added or shown).</summary>
        public static void LayoutCurrent()
        {
            var a = CurrentActivity;
            if (a != null)
                Invoke(() => LayoutActivity(a));
        }

        /// <summary>Presses the Back key: OnKeyDown(Back) of the focused activity; if unhandled, OnBackPressed (which
        /// finishes it). Runs on the UI thread and waits.</summary>
        public static void Back()
        {
            Invoke(() =>
            {
                var a = FocusedActivity;
                if (a == null)
                    return;
                var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
                if (!a.OnKeyDown(Keycode.Back, down))
                    a.OnBackPressed();
            });
        }

        /// <summary>Presses a key on the focused activity (OnKeyDown then OnKeyUp).</summary>
        public static bool PressKey(Keycode key)
        {
            return Invoke(() =>
            {
                var a = FocusedActivity;
                if (a == null)
                    return false;
                bool handled = a.OnKeyDown(key, new KeyEvent(KeyEventActions.Down, key));
                handled |= a.OnKeyUp(key, new KeyEvent(KeyEventActions.Up, key));
                return handled;
            });
        }

        /// <summary>Finishes every activity (end of a run).</summary>
        public static void Shutdown()
        {
            Invoke(() =>
            {
                foreach (var a in Activities.AsEnumerable().Reverse())
                    a.Finish();
            });
            WaitForIdle(50, 5000);
        }

        // ---------------------------------------------------------------- pop-ups

        /// <summary>Raised when the app shows a pop-up message (toast, dialog, HUD) or a chooser/viewer intent.</summary>
        public static event Action<PopupMessage> PopupShown;

        /// <summary>Every pop-up shown so far, oldest first.</summary>
        public static IList<PopupMessage> Popups
        {
            get { lock (gate) return popups.ToList(); }
        }

        /// <summary>Pop-ups still on screen (open dialogs, a sticky HUD).</summary>
        public static IList<PopupMessage> OpenPopups
        {
            get { lock (gate) return popups.Where(p => p.IsOpen).ToList(); }
        }

        static int popupsTaken;

        /// <summary>Returns the pop-ups shown since the last call.</summary>
        public static IList<PopupMessage> TakeNewPopups()
        {
            lock (gate)
            {
                var list = popups.Skip(popupsTaken).ToList();
                popupsTaken = popups.Count;
                return list;
            }
        }

        public static void AddPopup(PopupMessage message)
        {
            lock (gate)
                popups.Add(message);
            PopupShown?.Invoke(message);
        }

        internal static void ClosePopups(string kind)
        {
            lock (gate)
                foreach (var p in popups.Where(p => p.IsOpen && (kind == null || p.Kind == kind)))
                    p.IsOpen = false;
        }

        /// <summary>Taps a button of the topmost open dialog: 0 positive, 1 negative, 2 neutral (or the
        /// index of the labels in PopupMessage.Buttons). A tap on a HUD pop-up runs its click action.</summary>
        public static bool TapPopup(int button = 0)
        {
            PopupMessage top;
            lock (gate)
                top = popups.LastOrDefault(p => p.IsOpen && p.OnButton != null);
            if (top == null)
                return false;
            Invoke(() => top.OnButton(button));
            return true;
        }
    }
}
