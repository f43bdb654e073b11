// Part of the Mono.Android stand-in: Android.App (Activity and its lifecycle, Application, fragments, TabActivity,
// the [Activity] attribute, AlertDialog). The lifecycle is driven by AndroidHost.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public bool NoHistory { get; set; }

        public string Theme { get; set; }

        public string Name { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>The application context (Application.Context).</summary>
    public class Application : ContextWrapper
    {
        public static Context Context => AndroidHost.Application;

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// An activity. AndroidHost creates it for an intent and calls OnCreate, OnStart, OnResume and
    /// OnWindowFocusChanged(true); starting another activity pauses and stops it; Finish (or Back) destroys it
    /// and resumes the one below.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        LayoutInflater inflater;
        FragmentManager fragmentManager;
        bool hasFocus;
        Android.Widget.FrameLayout decor;

        public Intent Intent { get; set; }

        public string Title { get; set; }

        /// <summary>Stand-in only: the stage the activity is at.</summary>
        public ActivityStage Stage { get; private set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>Stand-in only: the activity was started with NoHistory (leaves the stack once another starts).</summary>
        public bool NoHistory { get; internal set; }

        /// <summary>The activity this one is embedded in (a tab's activity), or null.</summary>
        public Activity Parent => ParentActivity;

        internal Activity ParentActivity { get; set; }

        public Application Application => AndroidHost.Application;

        public override Context ApplicationContext => AndroidHost.Application;

        public bool HasWindowFocus => hasFocus;

        public virtual LayoutInflater LayoutInflater => inflater ?? (inflater = new LayoutInflater(this));

        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
                return LayoutInflater;
            return base.GetSystemService(name);
        }

        public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));

        /// <summary>Stand-in only: the window's root (a FrameLayout with id android:id/content) holding the content view.</summary>
        public Android.Widget.FrameLayout DecorView
        {
            get
            {
                if (decor == null)
                {
                    decor = new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
                    decor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                }
                return decor;
            }
        }

        /// <summary>Stand-in only: the content view set by SetContentView (null before).</summary>
        public View ContentView => decor != null && decor.ChildCount > 0 ? decor.GetChildAt(0) : null;

        /// <summary>
        /// This stub builds a new Window on each read, while Android returns the activity's one
        /// window every time.
        /// </summary>
        public Window Window => new Window(this);

        /// <summary>
        /// This stub ignores the feature and always returns true, unlike Android, which applies the
        /// feature and throws if content has already been set.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return true;
        }

        public virtual void SetContentView(int layoutResID)
        {
            DecorView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, DecorView, true);
            AndroidHost.LayoutActivity(this);
        }

        public virtual void SetContentView(View view)
        {
            DecorView.RemoveAllViews();
            if (view.Parent is ViewGroup old)
                old.RemoveView(view);
            DecorView.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            AndroidHost.LayoutActivity(this);
        }

        public View FindViewById(int id)
        {
            return decor?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return decor?.FindViewById<T>(id);
        }

        public void RunOnUiThread(Action action)
        {
            if (AndroidHost.IsUiThread)
                action();
            else
                AndroidHost.Post(action);
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            if (ParentActivity != null)
            {
                ParentActivity.Finish();
                return;
            }
            AndroidHost.Post(() => AndroidHost.CompleteFinish(this));
        }

        /// <summary>
        /// This stub's OnKeyDown calls this method on key down, unlike Android, which normally
        /// calls it from OnKeyUp when Back is released.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public override void StartActivity(Intent intent)
        {
            AndroidHost.StartActivity(this, intent);
        }

        // ------------------------------------------------------------ lifecycle (overridable)

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // This stub always returns false, unlike Android, whose default handling of a released
            // Back key calls OnBackPressed and returns true.
            return false;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // ------------------------------------------------------------ driven by AndroidHost

        internal virtual void PerformCreate(Bundle state)
        {
            Stage = ActivityStage.Created;
            OnCreate(state);
            AndroidHost.RaiseLifecycle(this, ActivityStage.Created);
        }

        internal virtual void PerformStart()
        {
            Stage = ActivityStage.Started;
            OnStart();
            AndroidHost.RaiseLifecycle(this, ActivityStage.Started);
        }

        internal virtual void PerformRestart()
        {
            OnRestart();
        }

        internal virtual void PerformResume()
        {
            Stage = ActivityStage.Resumed;
            OnResume();
            OnPostResume();
            AndroidHost.RaiseLifecycle(this, ActivityStage.Resumed);
            AndroidHost.LayoutActivity(this);
        }

        internal virtual void PerformPause()
        {
            if (Stage != ActivityStage.Resumed)
                return;
            Stage = ActivityStage.Paused;
            OnPause();
            AndroidHost.RaiseLifecycle(this, ActivityStage.Paused);
        }

        internal virtual void PerformStop()
        {
            if (Stage == ActivityStage.Stopped || Stage == ActivityStage.Destroyed)
                return;
            Stage = ActivityStage.Stopped;
            OnStop();
            AndroidHost.RaiseLifecycle(this, ActivityStage.Stopped);
        }

        internal virtual void PerformDestroy()
        {
            if (IsDestroyed)
                return;
            IsFinishing = true;
            IsDestroyed = true;
            Stage = ActivityStage.Destroyed;
            OnDestroy();
            AndroidHost.RaiseLifecycle(this, ActivityStage.Destroyed);
        }

        internal virtual void PerformWindowFocusChanged(bool focus)
        {
            if (hasFocus == focus)
                return;
            hasFocus = focus;
            OnWindowFocusChanged(focus);
        }

        public override string ToString() => GetType().Name;
    }

    /// <summary>The window of an activity (only what the app might touch).</summary>
    public class Window : Java.Lang.Object
    {
        readonly Activity activity;

        internal Window(Activity activity)
        {
            this.activity = activity;
        }

        public View DecorView => activity.DecorView;

        /// <summary>
        /// This stub's SetSoftInputMode and AddFlags have empty bodies and change nothing, unlike
        /// Android, which applies them to the window's attributes.
        /// </summary>
        public void SetSoftInputMode(int mode)
        {
        }

        public void AddFlags(int flags)
        {
        }
    }

    /// <summary>A fragment; made by the inflater for a &lt;fragment&gt; element and found by FragmentManager.FindFragmentById.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; private set; }

        public int Id { get; private set; }

        public View View { get; private set; }

        internal void Attach(Activity activity, int id)
        {
            Activity = activity;
            Id = id;
        }

        internal View PerformCreateView(LayoutInflater inflater, ViewGroup container)
        {
            OnCreate(null);
            View = OnCreateView(inflater, container, null);
            return View;
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
        }

        internal void Add(Fragment fragment)
        {
            fragments.RemoveAll(f => f.Id == fragment.Id && fragment.Id != 0);
            fragments.Add(fragment);
        }

        /// <summary>Stand-in only: the fragments made so far.</summary>
        public IList<Fragment> Fragments => fragments.ToList();

        public Fragment FindFragmentById(int id)
        {
            return fragments.LastOrDefault(f => f.Id == id);
        }
    }

    public class ActivityGroup : Activity
    {
    }

    /// <summary>An activity with tabs; its layout must hold a TabHost with id @android:id/tabhost. Each tab's content
    /// intent starts an embedded activity whose content view is shown in the tab content frame.</summary>
    public class TabActivity : ActivityGroup
    {
        TabHost tabHost;

        public TabHost TabHost
        {
            get
            {
                if (tabHost == null)
                {
                    tabHost = FindViewById(Android.Resource.Id.Tabhost) as TabHost;
                    if (tabHost == null)
                        throw new InvalidOperationException("Your content must have a TabHost whose id attribute is 'android.R.id.tabhost'");
                    tabHost.Owner = this;
                }
                return tabHost;
            }
        }

        /// <summary>Stand-in only: the activity of the current tab.</summary>
        public Activity CurrentChild => tabHost?.CurrentActivity;

        public override void SetContentView(int layoutResID)
        {
            tabHost = null;
            base.SetContentView(layoutResID);
        }

        public override void SetContentView(View view)
        {
            tabHost = null;
            base.SetContentView(view);
        }

        internal override void PerformResume()
        {
            base.PerformResume();
            var child = CurrentChild;
            if (child != null && child.Stage != ActivityStage.Resumed)
                child.PerformResume();
        }

        internal override void PerformPause()
        {
            CurrentChild?.PerformPause();
            base.PerformPause();
        }

        internal override void PerformStop()
        {
            CurrentChild?.PerformStop();
            base.PerformStop();
        }

        internal override void PerformDestroy()
        {
            if (tabHost != null)
                foreach (var child in tabHost.Activities)
                {
                    child.PerformPause();
                    child.PerformStop();
                    child.PerformDestroy();
                }
            base.PerformDestroy();
        }

        internal override void PerformWindowFocusChanged(bool focus)
        {
            base.PerformWindowFocusChanged(focus);
            CurrentChild?.PerformWindowFocusChanged(focus);
        }
    }

    /// <summary>Dialog base: shown dialogs are pop-up messages in AndroidHost.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal PopupMessage Message;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool IsShowing => Message != null && Message.IsOpen;

        /// <summary>
        /// This stub's Dialog.Show does nothing, unlike Android, which puts the dialog on screen;
        /// only AlertDialog overrides it here.
        /// </summary>
        public virtual void Show()
        {
        }

        public void Dismiss()
        {
            if (Message != null)
                Message.IsOpen = false;
        }

        public void Cancel() => Dismiss();
    }

    /// <summary>An alert dialog; Show adds an open "Alert" pop-up with its buttons, AndroidHost.TapPopup presses one.</summary>
    public class AlertDialog : Dialog
    {
        internal string title;
        internal string message;
        internal readonly Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons =
            new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public void SetTitle(string text) => title = text;

        public void SetMessage(string text) => message = text;

        public override void Show()
        {
            var labels = new List<string>();
            foreach (var which in new[] { -1, -2, -3 })
                if (buttons.ContainsKey(which))
                    labels.Add(buttons[which].Key);
            Message = new PopupMessage { Kind = "Alert", Title = title, Text = message, Buttons = labels, IsOpen = true };
            Message.OnButton = index =>
            {
                int which = index == 0 ? -1 : index == 1 ? -2 : -3;
                var present = new[] { -1, -2, -3 }.Where(buttons.ContainsKey).ToList();
                if (!buttons.ContainsKey(which) && index < present.Count)
                    which = present[index];
                Message.IsOpen = false;
                KeyValuePair<string, EventHandler<DialogClickEventArgs>> b;
                if (buttons.TryGetValue(which, out b))
                    b.Value?.Invoke(this, new DialogClickEventArgs(which));
            };
            AndroidHost.AddPopup(Message);
        }

        public class Builder : Java.Lang.Object
        {
            protected readonly AlertDialog dialog;

            public Builder(Context context) : this(new AlertDialog(context))
            {
            }

            protected Builder(AlertDialog dialog)
            {
                this.dialog = dialog;
            }

            public Builder SetTitle(string title) { dialog.title = title; return this; }

            public Builder SetMessage(string message) { dialog.message = message; return this; }

            /// <summary>
            /// This stub ignores the argument, unlike Android, where false stops Back or an outside
            /// touch from cancelling the dialog.
            /// </summary>
            public Builder SetCancelable(bool cancelable) => this;

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[-1] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[-2] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[-3] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }

            /// <summary>
            /// This stub returns the same dialog on every call, unlike Android, which builds a new
            /// AlertDialog each time Create is called.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Dismiss();

        void Cancel();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
