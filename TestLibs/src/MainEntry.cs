/*
 * Starts a console program that finds every assembly file named TestPlugin under the executable's
 * folder, loads it, prints the full name of each of its types and creates an instance of each
 * concrete, closed class with a public parameterless constructor. A static constructor hooks
 * assembly resolution first, so that load requests can be answered by assemblies already loaded in
 * the domain.
 */
using System;

using System.IO;
using System.Reflection;

namespace TestLibs
{
    public class MainEntry
    {

        static MainEntry()
        {
            // Registered in the static constructor so the handler is in place before Main loads
            // any plugin.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyName = args.Name;
            var index = args.Name.IndexOf(',');
            if (index != -1)
            {
                assemblyName = args.Name.Substring(0, index);
            }

            return GetAssemblyByName(assemblyName);
        }

        private static Assembly GetAssemblyByName(String assemblyName)
        {
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in loadedAssemblies)
            {
                // Comparison is case-insensitive, so "testlibs" matches "TestLibs"; the first
                // loaded match wins.
                if (assembly.GetName().Name.Equals(assemblyName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            // Returning null leaves the request unresolved, so the load fails.
            return null;
        }

        public static int Main(string[] args)
        {
            Console.WriteLine("MainEntry...");

            var assemblyPath = typeof(MainEntry).Assembly.Location;
            var binDir = Path.GetDirectoryName(assemblyPath);
            if (Path.GetFileNameWithoutExtension(binDir) == "libs")
            {
                // From a "libs" folder the search starts one level up, e.g. "bin/libs" becomes
                // "bin/libs/../".
                binDir = Path.Combine(binDir, "../");
            }
            // Searches subfolders too, so a TestPlugin.dll in several places is loaded from each.
            var files = Directory.GetFiles(binDir, "*.dll", SearchOption.AllDirectories);
            foreach (var f in files)
            {
                if(Path.GetFileNameWithoutExtension(f) == "TestPlugin")
                {
                    var pluginA = Assembly.LoadFile(f);
                    if (pluginA != null)
                    {
                        var typeList = pluginA.GetTypes();
                        foreach (var tp in typeList)
                        {
                            Console.WriteLine(tp.FullName);
                            // Only a closed class with a public parameterless constructor can be
                            // created; any other type is skipped.
                            if (tp.IsClass == false || tp.IsAbstract || tp.ContainsGenericParameters || tp.GetConstructor(Type.EmptyTypes) == null)
                            {
                                continue;
                            }
                            // The instance is discarded; running its constructor is the only
                            // effect.
                            Activator.CreateInstance(tp);
                        }
                    }
                }
            }


            return 0;
        }
    }
}
