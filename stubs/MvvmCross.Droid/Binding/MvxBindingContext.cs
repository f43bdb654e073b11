// Stand-in for MvvmCross 5's binding contexts and fluent binding sets (MvvmCross.Binding.BindingContext): a context
// holds a data context and the bindings made against it; set.Bind(view).For(v => v.X).To(vm => vm.Y) adds more.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// Unlike MvvmCross's IMvxBindingContext, this stub's interface has no DelayBind, so bindings
    /// cannot be queued to run later. AddBinding applies each binding at once when a data context
    /// is already set.
    /// </summary>
    public interface IMvxBindingContext : IDisposable
    {
        object DataContext { get; set; }

        event EventHandler DataContextChanged;

        void AddBinding(MvxFullBinding binding);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        readonly List<MvxFullBinding> bindings = new List<MvxFullBinding>();
        object dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            this.dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get { return dataContext; }
            set
            {
                dataContext = value;
                foreach (var b in bindings.ToArray())
                    b.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IList<MvxFullBinding> Bindings => bindings;

        /// <summary>Binds each description of an MvxBind text to the target.</summary>
        public void Bind(object target, string bindingText)
        {
            foreach (var d in MvxBindingParser.Parse(bindingText))
                AddBinding(new MvxFullBinding(target, d));
        }

        public void AddBinding(MvxFullBinding binding)
        {
            bindings.Add(binding);
            if (dataContext != null)
                binding.DataContext = dataContext;
        }

        public void ClearAllBindings()
        {
            foreach (var b in bindings)
                b.Dispose();
            bindings.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            ClearAllBindings();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
        }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget owner;
        readonly List<KeyValuePair<object, MvxBindingDescription>> descriptions = new List<KeyValuePair<object, MvxBindingDescription>>();

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            owner = bindingContextOwner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var d = new MvxBindingDescription();
            descriptions.Add(new KeyValuePair<object, MvxBindingDescription>(childTarget, d));
            return new MvxFluentBindingDescription<TChildTarget, TSource>(d);
        }

        public void Apply()
        {
            foreach (var pair in descriptions)
                owner.BindingContext.AddBinding(new MvxFullBinding(pair.Key, pair.Value));
            descriptions.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        readonly MvxBindingDescription description;

        public MvxFluentBindingDescription(MvxBindingDescription description)
        {
            this.description = description;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            description.TargetName = MvxPropertyPath.Of(targetPropertyPath.Body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            description.SourcePath = MvxPropertyPath.Of(sourcePropertyPath.Body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            description.SourcePath = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            description.ConverterName = converterName;
            description.ConverterParameter = converterParameter;
            return this;
        }

        /// <summary>
        /// Only OneWay and TwoWay are offered here. MvvmCross's fluent description also has OneTime
        /// and OneWayToSource. In this stub, OneTime can be set only through the Mode key of
        /// MvxBind text.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> OneWay()
        {
            description.Mode = MvxBindingMode.OneWay;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay()
        {
            description.Mode = MvxBindingMode.TwoWay;
            return this;
        }
    }

    static class MvxPropertyPath
    {
        /// <summary>"a.B.C" from the expression vm => vm.B.C (boxing conversions skipped).</summary>
        public static string Of(Expression body)
        {
            var names = new List<string>();
            while (true)
            {
                if (body is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked))
                    body = u.Operand;
                else if (body is MemberExpression m)
                {
                    names.Insert(0, m.Member.Name);
                    body = m.Expression;
                }
                else
                    break;
            }
            return string.Join(".", names);
        }
    }
}
