// Stand-in for MvvmCross 5's source side of a binding: follows a dotted property path from the data context,
// listening to INotifyPropertyChanged on every step so a change anywhere along the path is seen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace MvvmCross.Binding
{
    public class MvxSourcePath : IDisposable
    {
        readonly string[] steps;
        readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> listening =
            new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        object root;

        public MvxSourcePath(string path)
        {
            // The path is split only at dots. An indexed step such as Items[2], which MvvmCross
            // reads as an indexer, is looked up here as a property with that whole name and is not
            // found.
            steps = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
        }

        /// <summary>Raised when any step of the path reports a change.</summary>
        public event EventHandler Changed;

        public object Root
        {
            get { return root; }
            set { root = value; Listen(); }
        }

        void Listen()
        {
            Unlisten();
            object current = root;
            for (int i = 0; i < steps.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged npc)
                {
                    var name = steps[i];
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            Listen();
                            Changed?.Invoke(this, EventArgs.Empty);
                        }
                    };
                    npc.PropertyChanged += handler;
                    listening.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(npc, handler));
                }
                if (i < steps.Length - 1)
                    current = Read(current, steps[i], out _);
            }
        }

        void Unlisten()
        {
            foreach (var pair in listening)
                pair.Key.PropertyChanged -= pair.Value;
            listening.Clear();
        }

        static PropertyInfo Property(object source, string name)
        {
            return MvxBindingValue.FindProperty(source.GetType(), name);
        }

        static object Read(object source, string name, out bool found)
        {
            var p = Property(source, name);
            found = p != null && p.CanRead;
            if (!found)
                return null;
            try
            {
                return p.GetValue(source);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        /// <summary>The value at the end of the path; false when a step is null or missing.</summary>
        public bool TryGetValue(out object value)
        {
            object current = root;
            foreach (var step in steps)
            {
                if (current == null)
                {
                    value = null;
                    return false;
                }
                current = Read(current, step, out var found);
                if (!found)
                {
                    value = null;
                    return false;
                }
            }
            value = current;
            return root != null;
        }

        /// <summary>The type of the last property of the path (null when not reachable).</summary>
        public Type ValueType
        {
            get
            {
                object current = root;
                for (int i = 0; i < steps.Length; i++)
                {
                    if (current == null)
                        return null;
                    var p = Property(current, steps[i]);
                    if (p == null)
                        return null;
                    if (i == steps.Length - 1)
                        return p.PropertyType;
                    current = p.GetValue(current);
                }
                return current?.GetType();
            }
        }

        /// <summary>Writes the value to the last property of the path (two-way bindings).</summary>
        public void SetValue(object value)
        {
            if (steps.Length == 0)
                return;
            object current = root;
            for (int i = 0; i < steps.Length - 1 && current != null; i++)
                current = Read(current, steps[i], out _);
            if (current == null)
                return;
            var p = Property(current, steps[steps.Length - 1]);
            if (p == null || !p.CanWrite || p.GetSetMethod() == null)
                return;
            p.SetValue(current, MvxBindingValue.ChangeType(value, p.PropertyType));
        }

        public void Dispose()
        {
            Unlisten();
            root = null;
        }
    }

    public static class MvxBindingValue
    {
        /// <summary>The public instance property of that name, the most derived one when a subclass hides another.</summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            return null;
        }

        /// <summary>Converts a bound value to the type of the property it goes to, as far as it sensibly can.</summary>
        public static object ChangeType(object value, Type type)
        {
            if (type == null || type == typeof(object))
                return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null || (value is string s0 && s0.Length == 0 && type != typeof(string)))
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            var target = underlying ?? type;
            try
            {
                if (target.IsEnum)
                    return value is string es ? Enum.Parse(target, es, true) : Enum.ToObject(target, value);
                if (value is IConvertible)
                    return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
        }
    }
}
