/*
 * Hooks the current AppDomain's resource and assembly resolution so that an assembly stored as a
 * manifest resource of the executing assembly can be loaded, and keeps that assembly for resource
 * lookups. The static constructor subscribes both handlers and then loads the resource assembly by
 * its derived name, a request the assembly handler can answer. Calling Initialize is enough to run
 * that setup.
 */
using System;
using System.IO;
using System.Reflection;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class ResourceAssemblyResolver
    {
        static ResourceAssemblyResolver()
        {
            AppDomain.CurrentDomain.ResourceResolve += ResolveResource;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;

            Assembly renderAssembly = Assembly.GetExecutingAssembly();
            string manifestResourceAssemblyName = GetResourceAssemblyName(renderAssembly);
            // Subscribing before this Load lets ResolveAssembly answer the resolution request that
            // Load raises.
            resourceAssembly = Assembly.Load(manifestResourceAssemblyName);
        }

        public ResourceAssemblyResolver()
        {
        }

        /// <summary>
        /// Empty body; touching a static member makes the runtime run the static constructor, once
        /// per AppDomain.
        /// </summary>
        internal static void Initialize()
        {
        }

        private static readonly Assembly resourceAssembly;

        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly renderAssembly = Assembly.GetExecutingAssembly();
            string manifestResourceAssemblyName = GetResourceAssemblyName(renderAssembly);
            // A prefix match, so requests that carry version or culture parts after the name still
            // match.
            if (args.Name.StartsWith(manifestResourceAssemblyName))
            {
                Stream manifestResourceStream = renderAssembly.GetManifestResourceStream(manifestResourceAssemblyName);
                byte[] data = ResourceDecompressor.DecompressOrRead(97L, manifestResourceStream);
                return Assembly.Load(data);
            }

            return null;
        }

        private static string GetResourceAssemblyName(Assembly assembly)
        {
            string name = assembly.FullName;
            int commaIndex = name.IndexOf(',');
            if (commaIndex >= 0)
            {
                name = name.Substring(0, commaIndex);
            }

            // Example: a full name "Foo, Culture=neutral" gives "Foo&".
            return name + '&';
        }

        /// <summary>
        /// Returns the resource assembly when one of its manifest resource names equals the
        /// requested name exactly, and null otherwise or when it was not loaded.
        /// </summary>
        private static Assembly ResolveResource(object sender, ResolveEventArgs args)
        {
            if (resourceAssembly != null)
            {
                foreach (string manifestResourceKey in resourceAssembly.GetManifestResourceNames())
                {
                    if (manifestResourceKey == args.Name)
                    {
                        return resourceAssembly;
                    }
                }

                return null;
            }

            return resourceAssembly;
        }
    }
}
