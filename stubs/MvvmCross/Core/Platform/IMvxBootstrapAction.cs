// Stand-in for MvvmCross 5's bootstrap actions (MvvmCross.Core.Platform): the setup finds the app's
// bootstrap classes and runs each once at start.
using System;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Core.Platform
{
    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public static class MvxBootstrapRunner
    {
        public static void Run(Assembly assembly)
        {
            var actions = assembly.GetTypes()
                .Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters);
            foreach (var type in actions)
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
        }
    }
}
