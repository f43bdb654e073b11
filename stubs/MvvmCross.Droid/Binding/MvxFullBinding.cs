// Stand-in for MvvmCross 5's MvxFullBinding: joins a source path (with its converter) to a target binding and keeps
// them in step, source to target on the UI thread, target to source for two-way targets.
using System;
using System.Globalization;
using Android.App;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public class MvxFullBinding : IDisposable
    {
        readonly MvxBindingDescription description;
        readonly MvxSourcePath source;
        readonly IMvxValueConverter converter;
        MvxTargetBinding target;
        bool updatingSource;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            this.description = description;
            this.target = MvxTargetBinding.Create(target, description.TargetName);
            converter = MvxValueConverterRegistry.Find(description.ConverterName);
            if (description.ConverterName != null && converter == null)
                MvvmCross.Platform.Mvx.Trace("Binding: no converter named {0}", description.ConverterName);
            if (this.target == null)
                MvvmCross.Platform.Mvx.Trace("Binding: {0} has no target property {1}", target.GetType().Name, description.TargetName);
            source = new MvxSourcePath(description.SourcePath);
            source.Changed += OnSourceChanged;
            if (this.target != null && this.target.ReportsChanges && description.Mode != MvxBindingMode.OneWay
                && description.Mode != MvxBindingMode.OneTime)
                this.target.ValueChanged += OnTargetChanged;
        }

        public MvxBindingDescription Description => description;

        public object DataContext
        {
            get { return source.Root; }
            set
            {
                source.Root = value;
                UpdateTarget();
            }
        }

        void OnSourceChanged(object sender, EventArgs e)
        {
            if (updatingSource || description.Mode == MvxBindingMode.OneTime)
                return;
            if (AndroidHost.IsUiThread)
                UpdateTarget();
            else
                AndroidHost.Post(UpdateTarget);
        }

        void UpdateTarget()
        {
            var t = target;
            if (t == null || source.Root == null)
                return;
            // As MvvmCross's unset value: a path that does not reach its end leaves the target as it is.
            if (!source.TryGetValue(out var value))
                return;
            if (converter != null)
                value = converter.Convert(value, t.TargetType, description.ConverterParameter, CultureInfo.CurrentUICulture);
            t.SetValue(value);
        }

        void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (source.Root == null)
                return;
            var value = e.Value;
            if (converter != null)
                value = converter.ConvertBack(value, source.ValueType ?? typeof(object), description.ConverterParameter, CultureInfo.CurrentUICulture);
            updatingSource = true;
            try
            {
                source.SetValue(value);
            }
            finally
            {
                updatingSource = false;
            }
        }

        public void Dispose()
        {
            source.Changed -= OnSourceChanged;
            source.Dispose();
            target?.Dispose();
            target = null;
        }
    }
}
