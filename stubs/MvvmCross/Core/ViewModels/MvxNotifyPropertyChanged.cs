// Stand-in for MvvmCross 5's MvvmCross.Core.ViewModels.MvxNotifyPropertyChanged: property change
// notification, raised through the main thread dispatcher when the platform has registered one.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        public void RaisePropertyChanged(string whichProperty)
        {
            var args = new PropertyChangedEventArgs(whichProperty);
            // Here the event always goes through the dispatcher, but MvvmCross raises it on the
            // calling thread when ShouldAlwaysRaiseInpcOnUserInterfaceThread is off.
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, args));
        }

        protected void InvokeOnMainThread(Action action)
        {
            if (Mvx.CanResolve<IMvxMainThreadDispatcher>())
                Mvx.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(action);
            else
                action();
        }
    }
}
