// Stand-in for MvvmCross 5's view model base types (MvvmCross.Core.ViewModels): IMvxViewModel,
// MvxViewModel with ShowViewModel/Close, and the application with its start.
using System;
using System.Collections.Generic;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            return MvxNavigator.Show(new MvxViewModelRequest(typeof(TViewModel), parameterValuesObject));
        }

        protected bool ShowViewModel<TViewModel>(IDictionary<string, string> parameterValues) where TViewModel : IMvxViewModel
        {
            return MvxNavigator.Show(new MvxViewModelRequest(typeof(TViewModel), parameterValues));
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            // This stub calls the presenter's Close directly, while MvvmCross closes by sending a
            // close presentation hint to the presenter.
            return MvxNavigator.Close(viewModel);
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            // This stub passes the hint to the view model as its navigation values, while
            // MvvmCross's default app start ignores the hint.
            MvxNavigator.Show(new MvxViewModelRequest(typeof(TViewModel), hint));
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }
}
