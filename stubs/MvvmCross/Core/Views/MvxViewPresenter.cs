// Stand-in for MvvmCross 5's view side of navigation (MvvmCross.Core.Views): the presenter the platform
// registers to show and close views, the request it gets, and the view's link to its view model.
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Core.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// What to show: the view model type, the values it was called with, and the view model built for it
    /// (set by MvxNavigator.LoadViewModel, which the view calls when it is created).
    /// </summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, object parameterValuesObject)
        {
            ViewModelType = viewModelType;
            ParameterValuesObject = parameterValuesObject;
        }

        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues;
        }

        public Type ViewModelType { get; }
        public object ParameterValuesObject { get; }
        public IDictionary<string, string> ParameterValues { get; }
        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void Close(IMvxViewModel viewModel);
    }
}
