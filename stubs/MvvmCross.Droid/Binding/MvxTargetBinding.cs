// Stand-in for MvvmCross 5's target bindings (MvvmCross.Binding, MvvmCross.Binding.Droid.Target): how a bound value reaches a
// view and how a view's change (typing, ticking, picking, tapping) goes back to the view model.
using System;
using System.Reflection;
using System.Windows.Input;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;

namespace MvvmCross.Binding
{
    public abstract class MvxTargetBinding : IDisposable
    {
        protected MvxTargetBinding(object target)
        {
            Target = target;
        }

        public object Target { get; private set; }

        /// <summary>The type a value must have for the target (converters are asked for it).</summary>
        public abstract Type TargetType { get; }

        /// <summary>True when the target reports changes back (two-way by default).</summary>
        public virtual bool ReportsChanges => false;

        public abstract void SetValue(object value);

        /// <summary>Raised with the target's new value when the user changed it.</summary>
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected void FireValueChanged(object value)
        {
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(value));
        }

        public virtual void Dispose()
        {
            Target = null;
        }

        /// <summary>Finds the binding for a target and the name written in MvxBind / For(...).</summary>
        public static MvxTargetBinding Create(object target, string name)
        {
            if (name == "Click" && target is View clickView)
                return new MvxClickBinding(clickView);
            if (name == "Text" && target is TextView textView)
                return new MvxTextBinding(textView);
            if (name == "Checked" && target is CompoundButton button)
                return new MvxCheckedBinding(button);
            if (name == "Visibility" && target is View visibilityView)
                return new MvxVisibilityBinding(visibilityView);
            if (name == "Bitmap" && target is ImageView imageView)
                return new MvxImageViewBitmapBinding(imageView);
            var property = MvxBindingValue.FindProperty(target.GetType(), name);
            if (property == null)
                return null;
            return new MvxPropertyBinding(target, property);
        }
    }

    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>Any public property; two-way when the target has an event named after it plus "Changed".</summary>
    public class MvxPropertyBinding : MvxTargetBinding
    {
        readonly PropertyInfo property;
        readonly EventInfo changed;
        readonly EventHandler handler;

        public MvxPropertyBinding(object target, PropertyInfo property) : base(target)
        {
            this.property = property;
            changed = target.GetType().GetEvent(property.Name + "Changed");
            if (changed != null && changed.EventHandlerType == typeof(EventHandler))
            {
                handler = (s, e) => FireValueChanged(property.GetValue(Target));
                changed.AddEventHandler(target, handler);
            }
        }

        public override Type TargetType => property.PropertyType;

        public override bool ReportsChanges => handler != null;

        public override void SetValue(object value)
        {
            if (Target == null || !property.CanWrite)
                return;
            property.SetValue(Target, MvxBindingValue.ChangeType(value, property.PropertyType));
        }

        public override void Dispose()
        {
            if (handler != null && Target != null)
                changed.RemoveEventHandler(Target, handler);
            base.Dispose();
        }
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    /// <summary>Click runs the bound command (if it can execute).</summary>
    public class MvxClickBinding : MvxTargetBinding
    {
        ICommand command;

        public MvxClickBinding(View view) : base(view)
        {
            view.Click += OnClick;
        }

        /// <summary>
        /// A command that cannot execute only makes the tap do nothing here, and the view's Enabled
        /// state is left alone, while MvvmCross's click binding also sets Enabled from CanExecute
        /// and updates it on CanExecuteChanged.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            var c = command;
            if (c != null && c.CanExecute(null))
                c.Execute(null);
        }

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value)
        {
            command = value as ICommand;
        }

        public override void Dispose()
        {
            if (Target is View view)
                view.Click -= OnClick;
            base.Dispose();
        }
    }

    /// <summary>Text of a TextView; an EditText reports what the user types.</summary>
    public class MvxTextBinding : MvxTargetBinding
    {
        readonly bool editable;

        public MvxTextBinding(TextView view) : base(view)
        {
            editable = view is EditText;
            if (editable)
                view.AfterTextChanged += OnAfterTextChanged;
        }

        void OnAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (Target is TextView view)
                FireValueChanged(view.Text);
        }

        public override Type TargetType => typeof(string);

        public override bool ReportsChanges => editable;

        public override void SetValue(object value)
        {
            if (!(Target is TextView view))
                return;
            var text = value == null ? "" : value as string ?? Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            if ((view.Text ?? "") != text)
                view.Text = text;
        }

        public override void Dispose()
        {
            if (editable && Target is TextView view)
                view.AfterTextChanged -= OnAfterTextChanged;
            base.Dispose();
        }
    }

    /// <summary>Checked state of a CheckBox, RadioButton or Switch, two-way.</summary>
    public class MvxCheckedBinding : MvxTargetBinding
    {
        public MvxCheckedBinding(CompoundButton view) : base(view)
        {
            view.CheckedChange += OnCheckedChange;
        }

        void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            FireValueChanged(e.IsChecked);
        }

        public override Type TargetType => typeof(bool);

        public override bool ReportsChanges => true;

        public override void SetValue(object value)
        {
            if (Target is CompoundButton view)
            {
                var v = value is bool b && b;
                if (view.Checked != v)
                    view.Checked = v;
            }
        }

        public override void Dispose()
        {
            if (Target is CompoundButton view)
                view.CheckedChange -= OnCheckedChange;
            base.Dispose();
        }
    }

    /// <summary>The bitmap an ImageView shows.</summary>
    public class MvxImageViewBitmapBinding : MvxTargetBinding
    {
        public MvxImageViewBitmapBinding(ImageView view) : base(view)
        {
        }

        public override Type TargetType => typeof(Android.Graphics.Bitmap);

        public override void SetValue(object value)
        {
            (Target as ImageView)?.SetImageBitmap(value as Android.Graphics.Bitmap);
        }
    }

    /// <summary>Visibility from a bool (false: gone), an MvxVisibility or a ViewStates.</summary>
    public class MvxVisibilityBinding : MvxTargetBinding
    {
        public MvxVisibilityBinding(View view) : base(view)
        {
        }

        public override Type TargetType => typeof(ViewStates);

        public override void SetValue(object value)
        {
            if (!(Target is View view))
                return;
            // Any MvxVisibility other than Visible gives Gone here, so Hidden also gives Gone,
            // while the Visibility plugin's Android conversion maps Hidden to Invisible.
            ViewStates state;
            if (value is ViewStates vs)
                state = vs;
            else if (value is MvvmCross.Platform.UI.MvxVisibility mv)
                state = mv == MvvmCross.Platform.UI.MvxVisibility.Visible ? ViewStates.Visible : ViewStates.Gone;
            else
                state = value is bool b && !b ? ViewStates.Gone : ViewStates.Visible;
            view.Visibility = state;
        }
    }
}
