// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Sage.Common.Tools.Plugins
{
    /// <summary>A plug-in object found in a plug-in assembly.</summary>
    public interface ISctPlugin
    {
        string PluginName { get; }
        /// <summary>A plug-in that answers false is not used.</summary>
        bool Initialize();
    }

    /// <summary>Marks an assembly as a plug-in assembly for a platform.</summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public class SctPluginAssemblyAttribute : Attribute
    {
        public enum PlatformEnum { All, X86, X64 }

        private readonly PlatformEnum _platform;

        public SctPluginAssemblyAttribute() : this(PlatformEnum.All) { }

        public SctPluginAssemblyAttribute(PlatformEnum platform)
        {
            _platform = platform;
        }

        /// <summary>True when the plug-in can run in this process.</summary>
        public bool MatchesCurrentPlatform
        {
            get { return _platform == PlatformEnum.All || (_platform == PlatformEnum.X64) == Environment.Is64BitProcess; }
        }
    }

    /// <summary>Loads the plug-ins of a folder.</summary>
    public static class SctPluginsHelper
    {
        private static readonly List<string> _badImageFormatFiles = new List<string>();

        /// <summary>Native files of the folder that are never loaded as assemblies.</summary>
        public static void AddBadImageFormatFiles(IEnumerable<string> fileNames)
        {
            lock (_badImageFormatFiles)
                foreach (string name in fileNames)
                    if (!_badImageFormatFiles.Contains(name.ToLowerInvariant())) _badImageFormatFiles.Add(name.ToLowerInvariant());
        }

        /// <summary>
        /// Every .dll of the folder carrying the attribute for this platform gives one instance of
        /// each public concrete T type with a parameterless constructor; an ISctPlugin whose
        /// Initialize answers false is left out. Files that are not .NET assemblies, or whose
        /// dependencies can't be loaded, are skipped.
        /// </summary>
        public static List<T> Load<T>(DirectoryInfo dirInfo, Type assemblyAttributeType)
        {
            List<T> plugins = new List<T>();
            if (!dirInfo.Exists) return plugins;
            foreach (FileInfo file in dirInfo.GetFiles("*.dll"))
            {
                lock (_badImageFormatFiles)
                    if (_badImageFormatFiles.Contains(file.Name.ToLowerInvariant())) continue;
                Assembly assembly;
                Type[] types;
                try
                {
                    assembly = Assembly.LoadFrom(file.FullName);
                    SctPluginAssemblyAttribute attribute = Attribute.GetCustomAttribute(assembly, assemblyAttributeType) as SctPluginAssemblyAttribute;
                    if (attribute == null || !attribute.MatchesCurrentPlatform) continue;
                    types = assembly.GetExportedTypes();
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException || e is TypeLoadException)
                {
                    // not a .NET assembly, or one whose dependencies are missing here
                    continue;
                }
                foreach (Type type in types)
                {
                    if (type.IsAbstract || type.IsInterface || !typeof(T).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null) continue;
                    T plugin = (T)Activator.CreateInstance(type);
                    ISctPlugin sctPlugin = plugin as ISctPlugin;
                    if (sctPlugin != null && !sctPlugin.Initialize()) continue;
                    plugins.Add(plugin);
                }
            }
            return plugins;
        }
    }
}
