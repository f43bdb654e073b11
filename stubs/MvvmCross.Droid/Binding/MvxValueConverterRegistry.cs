// Stand-in for MvvmCross 5's value converter registry: converters are found by class name, with the
// "ValueConverter"/"Converter" suffix and the "Mvx" prefix taken off (CheckTextValueConverter -> "CheckText",
// MvxVisibilityValueConverter -> "Visibility").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public static class MvxValueConverterRegistry
    {
        static readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();

        public static void Register(string name, IMvxValueConverter converter)
        {
            lock (converters)
                converters[name] = converter;
        }

        /// <summary>Registers every public concrete converter class of the assembly under its short names.</summary>
        public static void RegisterFrom(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(IMvxValueConverter).IsAssignableFrom(type)
                    || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var converter = (IMvxValueConverter)Activator.CreateInstance(type);
                foreach (var name in ShortNames(type.Name))
                    Register(name, converter);
            }
        }

        static IEnumerable<string> ShortNames(string name)
        {
            foreach (var suffix in new[] { "ValueConverter", "Converter" })
                if (name.EndsWith(suffix) && name.Length > suffix.Length)
                {
                    name = name.Substring(0, name.Length - suffix.Length);
                    break;
                }
            yield return name;
            if (name.StartsWith("Mvx") && name.Length > 3)
                yield return name.Substring(3);
        }

        public static IMvxValueConverter Find(string name)
        {
            if (name == null)
                return null;
            lock (converters)
                return converters.TryGetValue(name, out var c) ? c : null;
        }
    }
}
