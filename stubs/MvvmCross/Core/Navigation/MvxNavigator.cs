// Stand-in for MvvmCross 5's view model navigation (view dispatcher and view model loader): builds the view
// model through the IoC, calls its Init with the navigation values, then Start, and hands it to the presenter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Core.Navigation
{
    public static class MvxNavigator
    {
        /// <summary>
        /// Asks the presenter to show the requested view model; false when no presenter is registered. As in
        /// MvvmCross, the view model is built when its view is created: the view calls LoadViewModel(request).
        /// </summary>
        public static bool Show(MvxViewModelRequest request)
        {
            if (!Mvx.CanResolve<IMvxViewPresenter>())
                return false;
            Mvx.Resolve<IMvxViewPresenter>().Show(request);
            return true;
        }

        public static bool Close(IMvxViewModel viewModel)
        {
            if (!Mvx.CanResolve<IMvxViewPresenter>())
                return false;
            Mvx.Resolve<IMvxViewPresenter>().Close(viewModel);
            return true;
        }

        public static IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            CallInit(viewModel, request);
            viewModel.Start();
            request.ViewModelInstance = viewModel;
            return viewModel;
        }

        /// <summary>
        /// An argument that fits a single Init parameter is passed as it is; otherwise each parameter is
        /// taken by name from the argument's properties (or the values dictionary), and a parameter of a
        /// class type is rebuilt from those values.
        /// </summary>
        static void CallInit(IMvxViewModel viewModel, MvxViewModelRequest request)
        {
            var init = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init")
                .OrderByDescending(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (init == null)
                return;

            var argument = request.ParameterValuesObject;
            var parameters = init.GetParameters();
            object[] values;
            if (argument != null && parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(argument))
                values = new[] { argument };
            else
            {
                var named = NamedValues(request);
                values = parameters.Select(p => IsSimple(p.ParameterType)
                    ? Lookup(named, p.Name, p.ParameterType)
                    : Rebuild(p.ParameterType, named)).ToArray();
            }

            try
            {
                init.Invoke(viewModel, values);
            }
            catch (TargetInvocationException ex)
            {
                throw new MvxException(ex.InnerException, "Init of " + viewModel.GetType().Name + " failed: " + ex.InnerException.Message);
            }
        }

        static Dictionary<string, object> NamedValues(MvxViewModelRequest request)
        {
            var named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (request.ParameterValues != null)
                foreach (var pair in request.ParameterValues)
                    named[pair.Key] = pair.Value;
            if (request.ParameterValuesObject != null)
                foreach (var property in request.ParameterValuesObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                        named[property.Name] = property.GetValue(request.ParameterValuesObject);
            return named;
        }

        static object Rebuild(Type type, Dictionary<string, object> named)
        {
            if (type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            var instance = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.CanWrite && property.GetIndexParameters().Length == 0 && named.ContainsKey(property.Name))
                    property.SetValue(instance, Lookup(named, property.Name, property.PropertyType));
            return instance;
        }

        static object Lookup(Dictionary<string, object> named, string name, Type type)
        {
            object value;
            if (!named.TryGetValue(name, out value) || value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            if (target.IsEnum)
                return Enum.Parse(target, text);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        static bool IsSimple(Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsPrimitive || target.IsEnum || target == typeof(string) || target == typeof(Guid)
                || target == typeof(decimal) || target == typeof(DateTime);
        }
    }
}
