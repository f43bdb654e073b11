// Stand-in for MvvmCross 5's Android views (MvvmCross.Droid.Views): activities that take their view model from the
// navigation request in their intent, set their content with bindings, and the splash screen that runs Setup.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
    }

    /// <summary>Navigation requests waiting for their activity, by the key the intent carries.</summary>
    public static class MvxViewRequests
    {
        public const string ExtraKey = "MvxLaunchData";

        static readonly Dictionary<string, MvxViewModelRequest> pending = new Dictionary<string, MvxViewModelRequest>();

        /// <summary>
        /// Only a key goes into the intent, and the request itself stays in this process's
        /// dictionary, unlike MvvmCross, which serializes the request into the intent's launch
        /// data, so here a request is gone if the process restarts.
        /// </summary>
        public static Intent Put(Intent intent, MvxViewModelRequest request)
        {
            var key = Guid.NewGuid().ToString("N");
            lock (pending)
                pending[key] = request;
            intent.PutExtra(ExtraKey, key);
            return intent;
        }

        public static MvxViewModelRequest Take(Intent intent)
        {
            var key = intent?.GetStringExtra(ExtraKey);
            if (key == null)
                return null;
            lock (pending)
            {
                pending.TryGetValue(key, out var request);
                // The entry is removed on first use, so an activity recreated with the same
                // intent, as after rotation, gets no view model from it, unlike MvvmCross, whose
                // intent still carries the request.
                pending.Remove(key);
                return request;
            }
        }

        /// <summary>The view model for the activity's intent: the one in the request, else built now.</summary>
        public static IMvxViewModel LoadFor(Activity activity)
        {
            var request = Take(activity.Intent);
            if (request == null)
                return null;
            return request.ViewModelInstance ?? MvxNavigator.LoadViewModel(request);
        }
    }

    public abstract class MvxActivity : Activity, IMvxAndroidView
    {
        protected MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (ViewModel == null)
            {
                var viewModel = MvxViewRequests.LoadFor(this);
                if (viewModel != null)
                    ViewModel = viewModel;
            }
        }

        /// <summary>The layout is inflated through the binding context, so its local:MvxBind attributes bind.</summary>
        public override void SetContentView(int layoutResId)
        {
            var view = ((IMvxAndroidBindingContext)BindingContext).BindingInflate(layoutResId, null);
            SetContentView(view);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext?.ClearAllBindings();
        }
    }

    public abstract class MvxTabActivity : TabActivity, IMvxAndroidView
    {
        protected MvxTabActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (ViewModel == null)
            {
                var viewModel = MvxViewRequests.LoadFor(this);
                if (viewModel != null)
                    ViewModel = viewModel;
            }
        }

        public override void SetContentView(int layoutResId)
        {
            var view = ((IMvxAndroidBindingContext)BindingContext).BindingInflate(layoutResId, null);
            SetContentView(view);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext?.ClearAllBindings();
        }
    }

    /// <summary>Shows its layout, then runs the app's Setup and starts the app's first view model.</summary>
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        readonly int resourceId;
        bool started;

        protected MvxSplashScreenActivity(int resourceId)
        {
            this.resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (started)
                return;
            started = true;
            AndroidHost.Post(() =>
            {
                MvxAndroidSetup.EnsureInitialized(ApplicationContext, GetType().Assembly);
                MvvmCross.Platform.Mvx.Resolve<IMvxAppStart>().Start();
            });
        }
    }

    public static class MvxAndroidViewExtensions
    {
        /// <summary>An intent that shows the view of an already built view model (tab contents).</summary>
        public static Intent CreateIntentFor(this IMvxAndroidView view, IMvxViewModel subViewModel)
        {
            var request = new MvxViewModelRequest(subViewModel.GetType(), (object)null) { ViewModelInstance = subViewModel };
            var intent = new Intent(Application.Context, MvxAndroidViewPresenter.ViewTypeFor(subViewModel.GetType()));
            return MvxViewRequests.Put(intent, request);
        }
    }
}
