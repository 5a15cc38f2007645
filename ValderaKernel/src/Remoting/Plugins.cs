using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using Valdera.Kernel.IO;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// Assembly resolver redirecting unresolved assembly references to already loaded assemblies.
    /// </summary>
    public sealed class VallaraAssemblyResolver
    {
        #region Static methods and variables
        /// <summary>
        /// The dictionary containing the AssemblyInfo object resolved by this resolver
        /// </summary>
        static Dictionary<string, Assembly> _resolvedAssembliesByFullName = new Dictionary<string, Assembly>();

        /// <summary>
        /// The assembly resolver is using SyncRoot object when acceding to any resource.
        /// </summary>
        static object _syncRoot = new object();

        /// <summary>
        /// In case the resolver is resolving an assembly which its source is a DLL
        /// containign an embeddded assembly, it might require to look for other files
        /// then the current assembly name requested. This field is set to the requested
        /// assembly name.
        /// </summary>
        private static string _currentlyLookedUpAssemblyName = null;

        /// <summary>
        /// Set once under _syncRoot so repeated calls to Register never attach the handler twice.
        /// </summary>
        private static bool _registered = false;

        /// <summary>
        /// AssemblyInfo internal class description
        /// </summary>

        private class AssemblyInfo
        {
            private string _name;
            private int _major;
            private int _minor;
            private int _revision;
            private int _build;
            private string _culture;
            
            /// <summary>
            /// Only the name, four version parts and culture are captured; a name without a Culture
            /// part, or with a version of fewer than four parts, does not match and Parse returns
            /// null.
            /// </summary>
            private static System.Text.RegularExpressions.Regex _assemblyNameRegEx = new System.Text.RegularExpressions.Regex("(?<name>.+), Version=(?<major>[0-9]+)\\.(?<minor>[0-9]+)\\.(?<revision>[0-9]+)\\.(?<build>[0-9]+), Culture=(?<culture>[\\w\\-]+)");

            #region Constructors

            private AssemblyInfo(string name, int major, int minor, int revision, int build, string culture)
            {
                this.Name = name;
                this.Major = major;
                this.Minor = minor;
                this.Revision = revision;
                this.Build = build;
                this.Culture = culture;
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Parses the AssemblyInfo object using the standard string representation of the assembly name
            /// (the minimum information are retrieved : the assembly <c>Name</c>, the <c>Major</c>, <c>Minor</c>,
            /// <c>Revision</c> and <c>Build</c> version numbers and the <c>Culture</c>).
            /// </summary>
            /// <param name="assemblyName">Name of the assembly.</param>
            /// <returns><c>AssemblyInfo</c> retrieved from an assembly full name</returns>
            internal static AssemblyInfo Parse(string assemblyName)
            {
                // Int32.Parse below can throw on a version part too large for an int, since the
                // pattern only checks for digits.
                System.Text.RegularExpressions.Match match = _assemblyNameRegEx.Match(assemblyName);
                if (!match.Success)
                {
                    return null;
                }
                return new AssemblyInfo(match.Groups["name"].Value,
                                        Int32.Parse(match.Groups["major"].Value),
                                        Int32.Parse(match.Groups["minor"].Value),
                                        Int32.Parse(match.Groups["revision"].Value),
                                        Int32.Parse(match.Groups["build"].Value),
                                        match.Groups["culture"].Value);
            } // Parse

            /// <summary>
            /// Determines wether the current <c>AssemblyName</c> matches the provided <paramref
            /// name="assembly"/> or not.
            /// </summary>
            /// <param name="assembly">The assembly to compare this assemblyName to.</param>
            /// <returns>The MatchingLevel.</returns>
            internal MatchingLevel Matches(System.Reflection.Assembly assembly)
            {
                // An attribute on the loaded assembly sets how many version parts must agree;
                // without it all four parts are compared.
                AssemblyInfo assemblyInfo = VallaraAssemblyResolver.AssemblyInfo.Parse(assembly.FullName);
                object[] attributes = assembly.GetCustomAttributes(typeof(Sage.Shared.Core.AssemblyCompatibilityLevelAttribute), false);
                Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels levels = Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels.Build;
                if (attributes.Length > 0)
                {
                    levels = ((Sage.Shared.Core.AssemblyCompatibilityLevelAttribute)attributes[0]).Level;
                }

                return this.Matches(assemblyInfo, levels);
            }

            /// <summary>
            /// Determines wether the current <c>AssemblyName</c> matches the provided <paramref
            /// name="assemblyInfo"/> or not.
            /// </summary>
            /// <param name="level">The compatibility level to check.</param>
            /// <param name="assemblyInfo">The assembly information to compare to.</param>
            /// <returns>The MatchingLevel.</returns>
            internal MatchingLevel Matches(AssemblyInfo assemblyInfo, Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels level)
            {
                // A requested "X.resources" name is accepted against a loaded "X" assembly, but
                // only as a GlobalAssembly fallback, never as Exact.
                MatchingLevel matching = MatchingLevel.Exact;
                if (!this.Name.Equals(assemblyInfo.Name))
                {
                    if (this.Name.Equals(assemblyInfo.Name + ".resources"))
                    {
                        matching = MatchingLevel.GlobalAssembly;
                    }
                    else
                        return MatchingLevel.None;
                }
                // Each level includes the ones before it, so Levels.Minor checks Major and Minor,
                // and any level below Major checks no version part at all. Culture is never
                // compared.
                if (level >= Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels.Major)
                {
                    if (this.Major != assemblyInfo.Major)
                        return MatchingLevel.None;
                    if (level >= Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels.Minor)
                    {
                        if (this.Minor != assemblyInfo.Minor)
                            return MatchingLevel.None;
                        if (level >= Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels.Revision)
                        {
                            if (this.Revision != assemblyInfo.Revision)
                                return MatchingLevel.None;
                            if (level >= Sage.Shared.Core.AssemblyCompatibilityLevelAttribute.Levels.Build)
                            {
                                if (this.Build != assemblyInfo.Build)
                                    return MatchingLevel.None;
                            } // if
                        } // if
                    } // if
                } // if
                return matching;
            } // Matches

            #endregion Methods

            #region Properties

            internal string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            internal int Major
            {
                get { return _major; }
                set { _major = value; }
            }

            internal int Minor
            {
                get { return _minor; }
                set { _minor = value; }
            }

            internal int Revision
            {
                get { return _revision; }
                set { _revision = value; }
            }

            internal int Build
            {
                get { return _build; }
                set { _build = value; }
            }

            internal string Culture
            {
                get { return _culture; }
                set { _culture = value; }
            }
            #endregion Properties
        } // AssemblyInfo

        /// <summary>
        /// Controls the level of matching required between assembly and assembly reference for
        /// the assembly to be resolved.
        /// </summary>
        public enum MatchingLevel
        {
            /// <summary>
            /// The assembly matches Name, Major, Minor, Revision, Build and Culture
            /// </summary>
            Exact,
            /// <summary>
            /// The assembly does NOT match
            /// </summary>
            None,
            /// <summary>
            /// The assembly matches Name and Culture and might not match Major, Minor, Revision 
            /// and Build
            /// </summary>
            GlobalAssembly
        }

        /// <summary>
        /// Registers the resolve handler with the AssemblyResolve event of the current application domain.
        /// </summary>
        public static void Register()
        {
            lock (_syncRoot)
            {
                if (_registered)
                    return;
                System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);
                Valdera.Kernel.Core.VallaraLog.Info("ASSEMBLY_RESOLVER", "Assembly resolver is registered");
                _registered = true;
            } // lock
        }

        /// <summary>
        /// This is the method that is registered with the ResolveAssembly event.
        /// </summary>
        /// <param name="sender">The assembly attempting to resolve the assembly.</param>
        /// <param name="args">The name of the assembly to resolve.</param>
        /// <returns>The resolved assembly, or null.</returns>
        public static Assembly AssemblyResolveHandler(object sender, ResolveEventArgs args)
        {
            string name = args.Name;
            // Serializer and satellite resource assemblies are left to normal probing and are
            // never redirected.
            if (name.Contains(".XmlSerializers, Version="))
                return null;
            if (name.Contains(".resources, Version="))
                return null;
            if (name.Equals("0")) return null;

            Valdera.Kernel.Core.VallaraLog.Info("ASSEMBLY_RESOLVER", "Looking for assembly '" + name + "'");
            Assembly assembly;
            lock (_syncRoot)
            {
                // Earlier redirects are cached by the exact requested string, so a repeat request
                // skips the scan of loaded assemblies.
                if (_resolvedAssembliesByFullName.TryGetValue(name, out assembly))
                    return assembly;
            } // lock
            // Resolving can trigger a nested request for the same name; returning null here stops
            // that from recursing without end.
            if (_currentlyLookedUpAssemblyName != null && _currentlyLookedUpAssemblyName.Equals(name))
            {
                // prevent recursive loop
                Valdera.Kernel.Core.VallaraLog.Warning("ASSEMBLY_RESOLVER", "Recursive loop broken while resolving '" + name + "'");
                return null; // recusrion loop breaking
            }
            // This field is shared by all threads and is never cleared, so the same name requested
            // again later is refused here unless it was cached.
            _currentlyLookedUpAssemblyName = name;
            // lookup assemblies by FullName

            assembly = _lookupMatchingAssembly(name);
            if (assembly == null)
            {
                Valdera.Kernel.Core.VallaraLog.Warning("ASSEMBLY_RESOLVER", "Could not resolve assembly name : '" + name + "'");
            }
            else
            {
                // Only successful redirects are cached; a failed lookup is scanned again on the
                // next request.
                Valdera.Kernel.Core.VallaraLog.Warning("ASSEMBLY_RESOLVER", "Assembly '" + name + "' redirected to '" + assembly.FullName + "'");
                lock (_syncRoot)
                {
                    _resolvedAssembliesByFullName[name] = assembly;
                }
            }

            return assembly;
        }

        private static Assembly _lookupMatchingAssembly(string fullName)
        {
            AssemblyInfo refAssemblyInfo;
            Assembly globalAssembly = null;
            refAssemblyInfo = AssemblyInfo.Parse(fullName);

            if (refAssemblyInfo == null)
                return null;

            // The first Exact match wins at once, while a GlobalAssembly match is kept only as a
            // fallback; when several exist, the last one enumerated is returned.
            foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                MatchingLevel level = refAssemblyInfo.Matches(assembly);

                switch (level)
                {
                    case MatchingLevel.Exact:
                        return assembly;

                    case MatchingLevel.GlobalAssembly:
                        globalAssembly = assembly;
                        break;
                } // switch
            } // foreach
            // return the global assembly (case where XpfGlobalCulture-resources are not found for
            // instance)
            return globalAssembly;
        }
        #endregion Static methods and variables
    } // VallaraAssemblyResolver

    [Serializable]
    public class Loader
    {
        public void LoadDll(string filename)
        {
            if (File.Exists(filename))
            {
                // The assembly is loaded from a byte array, so it has no file location of its own.
                byte[] ba = VallaraFile.LoadBinary(filename);
                Assembly ass = Assembly.Load(ba);

                // One line is written per exported type, but each line holds only the assembly
                // name.
                foreach (Type exportedTypes in ass.GetExportedTypes())
                {
                    Console.Out.WriteLine("ass:" + ass.FullName);
                }
            }
        }
    }
}
