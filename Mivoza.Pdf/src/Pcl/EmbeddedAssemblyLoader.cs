/*
 * Loads a second assembly carried as a manifest resource of this assembly and answers the
 * runtime's assembly and resource lookups with it. The static constructor hooks both resolve
 * events and then loads by this assembly's simple name plus '&', a name the assembly handler
 * recognises and serves from the resource bytes.
 */
using System;
using System.IO;
using System.Reflection;

namespace Mivoza.Pdf.Pcl
{
    class EmbeddedAssemblyLoader
    {
        static readonly Assembly embeddedAssembly = null;

        // Register the resolve handlers and load the embedded assembly early.
        static EmbeddedAssemblyLoader()
        {
            // The handlers are attached before Assembly.Load, so OnAssemblyResolve can serve the
            // load below.
            AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            Assembly assembly = Assembly.GetExecutingAssembly();
            string platformName = GetPlatformName(assembly);

            embeddedAssembly = Assembly.Load(platformName);
        }

        public EmbeddedAssemblyLoader()
        {
            
        }

        internal static void SplitPage()
        {
        }

        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string platformName = GetPlatformName(assembly);

            if (args.Name.StartsWith(platformName))
            {
                Stream resourceStream = assembly.GetManifestResourceStream(platformName);
                // Any name starting with the platform name matches; the resource bytes pass
                // through IconToken.RegisterXmlFile and the result is loaded from memory.
                byte[] realAssembly = IconToken.RegisterXmlFile(97L, resourceStream);
                Assembly platformAssembly = Assembly.Load(realAssembly);

                return platformAssembly;
            }

            return null;
        }

        /// <summary>
        /// Example: "Mivoza.Pdf.Pcl, Version=..." gives "Mivoza.Pdf.Pcl&amp;".
        /// </summary>
        static string GetPlatformName(Assembly assembly)
        {
            string assemblyName = assembly.FullName;
            int i = assemblyName.IndexOf(',');
            if (i >= 0)
            {
                assemblyName = assemblyName.Substring(0, i);
            }

            return assemblyName + '&';
        }

        static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            // Returns the embedded assembly only if it lists a resource with exactly the requested
            // name; before it has been loaded, the result is null.
            if (EmbeddedAssemblyLoader.embeddedAssembly != null)
            {
                string[] resourceNames = EmbeddedAssemblyLoader.embeddedAssembly.GetManifestResourceNames();

                foreach (string resourceName in resourceNames)
                {
                    if (resourceName == args.Name)
                        return EmbeddedAssemblyLoader.embeddedAssembly;
                }

                return null;
            }

            return EmbeddedAssemblyLoader.embeddedAssembly;
        }
    }
}
