/*
 * Passes navigation parameters as JSON. BaseViewModel serializes any object with the registered
 * IMvxJsonConverter and sends it as a single string entry under the key "parameter". MvvmCross
 * hands that entry to the matching Init(string parameter), which deserializes it to TInit and
 * passes the result to RealInit.
 */
using System.Collections.Generic;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace TorleMex.Mobile.Shared
{
    public abstract class BaseViewModel<TInit> : MvxViewModel
    {
        protected abstract void RealInit(TInit parameter);

        public void Init(string parameter)
        {
            var serializer = Mvx.Resolve<IMvxJsonConverter>();

            var param = serializer.DeserializeObject<TInit>(parameter);
            this.RealInit(param);
        }
    }

    public class BaseViewModel : MvxViewModel
    {
        private const string ParameterName = "parameter";

        protected void ShowViewModel<TViewModel>(object parameter) where TViewModel : IMvxViewModel
        {
            var serializer = Mvx.Resolve<IMvxJsonConverter>();
            var jsonString = serializer.SerializeObject(parameter);
            var jsonPair = new Dictionary<string, string>() { { ParameterName, jsonString } };
            base.ShowViewModel<TViewModel>(jsonPair);
        }
    }
}
