// Stand-in for MvvmCross 5's Android setup and presenter (MvvmCross.Droid.Platform / .Views): the IoC and plugins,
// the app's services (its Setup.CreateApp), converters by name, and views shown as activities by naming
// (XViewModel -> XView, else X).
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Binding;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Logging;

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup
    {
        static readonly object gate = new object();
        static MvxAndroidSetup instance;

        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; }

        public static MvxAndroidSetup Instance => instance;

        protected abstract IMvxApplication CreateApp();

        protected virtual MvxLogProviderType GetDefaultLogProviderType()
        {
            return MvxLogProviderType.Console;
        }

        /// <summary>Builds the app's class named "Setup" and initializes it, once per run.</summary>
        public static void EnsureInitialized(Context applicationContext, Assembly appAssembly)
        {
            lock (gate)
            {
                if (instance != null)
                    return;
                var type = appAssembly.GetTypes().FirstOrDefault(t => t.Name == "Setup" && typeof(MvxAndroidSetup).IsAssignableFrom(t));
                if (type == null)
                    throw new InvalidOperationException("No Setup class in " + appAssembly.GetName().Name);
                var setup = (MvxAndroidSetup)Activator.CreateInstance(type, applicationContext);
                setup.Initialize();
                instance = setup;
            }
        }

        /// <summary>Resets the run (a new launch in the same process starts clean).</summary>
        public static void Reset()
        {
            lock (gate)
                instance = null;
        }

        public virtual void Initialize()
        {
            MvxIoCContainer.Initialize();
            MvxLog.ProviderType = GetDefaultLogProviderType();
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            Mvx.RegisterSingleton<IMvxViewPresenter>(new MvxAndroidViewPresenter(GetType().Assembly));
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            MvxValueConverterRegistry.RegisterFrom(typeof(MvxAndroidSetup).Assembly);
            MvxValueConverterRegistry.RegisterFrom(GetType().Assembly);
            MvxBootstrapRunner.Run(GetType().Assembly);
            var app = CreateApp();
            Mvx.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
        }
    }

    public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action)
        {
            if (AndroidHost.IsUiThread)
                action();
            else
                AndroidHost.Post(action);
            return true;
        }
    }

    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => AndroidHost.FocusedActivity;
    }
}

namespace MvvmCross.Droid.Views
{
    /// <summary>Shows each view model in its activity and finishes the activity when the view model closes.</summary>
    public class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        static Assembly viewAssembly;

        public MvxAndroidViewPresenter(Assembly assembly)
        {
            viewAssembly = assembly;
        }

        /// <summary>
        /// Views are matched only by name among the view assembly's concrete activities, while
        /// MvvmCross also pairs a view with the view model type named by its generic
        /// MvxActivity&lt;TViewModel&gt; base.
        /// </summary>
        public static Type ViewTypeFor(Type viewModelType)
        {
            var name = viewModelType.Name;
            var stem = name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "ViewModel".Length) : name;
            var views = viewAssembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            var type = views.FirstOrDefault(t => t.Name == stem + "View") ?? views.FirstOrDefault(t => t.Name == stem);
            if (type == null)
                throw new InvalidOperationException("No view for " + viewModelType.FullName);
            return type;
        }

        public void Show(MvxViewModelRequest request)
        {
            var intent = new Intent(Application.Context, ViewTypeFor(request.ViewModelType));
            intent.AddFlags(ActivityFlags.NewTask);
            MvxViewRequests.Put(intent, request);
            AndroidHost.StartActivity(Application.Context, intent);
        }

        public void Close(IMvxViewModel viewModel)
        {
            AndroidHost.Post(() =>
            {
                var activity = AndroidHost.Activities.LastOrDefault(a => (a as IMvxView)?.ViewModel == viewModel);
                // A tab's activity is no stack entry; finishing it finishes its TabActivity.
                if (activity == null && (AndroidHost.FocusedActivity as IMvxView)?.ViewModel == viewModel)
                    activity = AndroidHost.FocusedActivity;
                activity?.Finish();
            });
        }
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Platform.Logging
{
    public enum MvxLogProviderType
    {
        Console,
        None
    }

    public static class MvxLog
    {
        public static MvxLogProviderType ProviderType { get; set; } = MvxLogProviderType.Console;
    }
}
