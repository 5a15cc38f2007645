using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DeclarationClient
{
    /// <summary>
    /// This class is to help the loading process of an application to always use the shared assemblies
    /// instead of some (shared) assemblies, which have been loaded manually.
    /// The problem is that .NET doesn't use an already loaded assembly when loading an assembly as
    /// a reference for another assembly, and during the loading of the configuration file, the loader
    /// only infers version numbers between global assemblies.
    /// This class simply lookup in the list of already loaded assemblies to see if one matches the
    /// name queried.
    /// </summary>
    public sealed class AssemblyResolverFromValdera
    {
        /// <summary>
        /// Registers an event handler that evaluates assembly references and tries to locate the referenced assembly based on its name.
        /// </summary>
        public static void Register()
        {
            // Locking makes concurrent first calls subscribe the handler only once, and later
            // calls return without subscribing again, so each failed resolution runs the lookup a
            // single time.
            lock (_syncRoot)
            {
                if (_registered)
                    return;
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(_assemblyResolveHandler);
                _registered = true;
            }
        }

        /// <summary>
        /// Handler function that evaluates assembly references and tries to locate the referenced assembly based on its name.
        /// </summary>
        /// <param name="sender"> object that sends the AssemblyResolveEventHandler </param>
        /// <param name="args"> object that contains the data required by the AssemblyResolveEventHandler </param>
        /// <returns> the assembly indicated by args.Name </returns>
        private static Assembly _assemblyResolveHandler(object sender, ResolveEventArgs args)
        {
            string assemblyName = args.Name;

            // Fix for XmlSerializers bug
            if (assemblyName.Contains(".XmlSerializers, Version="))
                return null;

            Assembly assembly;
            // A cache hit returns the same Assembly object handed out earlier for that exact
            // requested name.
            lock (_syncRoot)
            {
                if (_resolvedAssembliesByFullName.TryGetValue(assemblyName, out assembly))
                    return assembly;
            }

            // Guards against re-entry: if the lookup itself triggers a resolve for the same name,
            // null is returned instead of recursing. Only one name is tracked, and it is read and
            // written outside the lock.
            if (_currentlyLookedUpAssemblyName != null && _currentlyLookedUpAssemblyName.Equals(assemblyName))
                return null;

            _currentlyLookedUpAssemblyName = assemblyName;
            try
            {
                assembly = _lookupMatchingAssembly(assemblyName);
            }
            finally
            {
                _currentlyLookedUpAssemblyName = null;
            }

            // Only successes are cached, so a name that was not found is searched again on its
            // next request.
            if (assembly != null)
                lock (_syncRoot)
                {
                    _resolvedAssembliesByFullName[assemblyName] = assembly;
                }

            return assembly;
        }

        /// <summary>
        /// Searches the collection of assemblies that are loaded in the current application domain
        /// for an assembly that matches fullName
        /// </summary>
        /// <param name="fullName"> an assembly name </param>
        /// <returns> the assembly that matches fullName </returns>
        private static Assembly _lookupMatchingAssembly(string fullName)
        {
            // Names without a Version and a Culture part cannot be parsed and resolve to nothing.
            AssemblyInfo assemblyInfo = AssemblyInfo.Parse(fullName);
            if (assemblyInfo == null)
                return null;

            Assembly globalAssembly = null;

            // An exact name match is returned at once. A resources fallback is kept and used only
            // when no exact match exists; if several qualify, the last one enumerated wins.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                MatchingLevel matchLevel = assemblyInfo.Matches(assembly);

                switch (matchLevel)
                {
                    case MatchingLevel.Exact:
                        return assembly;

                    case MatchingLevel.GlobalAssembly:
                        globalAssembly = assembly;
                        break;

                    default:
                        break;
                }
            }

            return globalAssembly;
        }

        /// <summary>
        /// Encapsulates information about the name, version, culture and build number of an assembly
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
            /// Constructs an AssemblyInfo object from the specified parameters
            /// </summary>
            /// <param name="name"> the name of the assembly </param>
            /// <param name="major"> the major version of the assembly </param>
            /// <param name="minor"> the minor version of the assembly </param>
            /// <param name="revision"> the revision version of the assembly </param>
            /// <param name="build"> the build version of the assembly </param>
            /// <param name="culture"> the culture for which the assembly has been built </param>
            private AssemblyInfo(string name, int major, int minor, int revision, int build, string culture)
            {
                Name = name;
                Major = major;
                Minor = minor;
                Revision = revision;
                Build = build;
                Culture = culture;
            }

            /// <summary>
            /// Constructs an AssemblyInfo object from the specified assembly represented as a string
            /// </summary>
            /// <returns> an assembly name </returns>
            internal static AssemblyInfo Parse(string assemblyName)
            {
                Match match = _assemblyNameRegEx.Match(assemblyName);
                if (!match.Success)
                    return null;

                // The version groups hold digits only, so int.Parse cannot fail on format, though
                // an overlong digit run overflows and throws.
                return new AssemblyInfo(match.Groups["name"].Value,
                    int.Parse(match.Groups["major"].Value),
                    int.Parse(match.Groups["minor"].Value),
                    int.Parse(match.Groups["revision"].Value),
                    int.Parse(match.Groups["build"].Value),
                    match.Groups["culture"].Value);
            }

            /// <summary>
            /// Searches an assembly for a match with the currently stored matching criteria
            /// </summary>
            /// <param name="assembly"> the assembly to search </param>
            /// <returns> the level of matching of the specified assembly with the currently stored matching criteria </returns>
            internal MatchingLevel Matches(Assembly assembly)
            {
                AssemblyInfo other = Parse(assembly.FullName);
                return Matches(other);
            }

            /// <summary>
            /// Searches an assembly for a match with the currently stored matching criteria
            /// </summary>
            /// <param name="assemblyInfo"> the assembly to search </param>
            /// <returns> the level of matching of the specified assembly with the currently stored matching criteria </returns>
            internal MatchingLevel Matches(AssemblyInfo assemblyInfo)
            {
                // Only names are compared; the parsed version and culture play no part, so any
                // loaded version of a name counts as exact.
                MatchingLevel result = MatchingLevel.Exact;

                // Names must be identical except for global assemblies
                if (!Name.Equals(assemblyInfo.Name))
                {
                    // A request for "Foo.resources" matched against a loaded "Foo" yields
                    // GlobalAssembly, so resource requests fall back to the main assembly.
                    if (Name.Equals(assemblyInfo.Name + ".resources"))
                    {
                        result = MatchingLevel.GlobalAssembly;
                    }
                    else
                    {
                        return MatchingLevel.None;
                    }
                }

                return result;
            }

            /// <summary>
            /// Gets or sets the name of the assembly encapsulated by this object
            /// </summary>
            internal string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            /// <summary>
            /// Gets or sets the major version of the assembly encapsulated by this object
            /// </summary>
            internal int Major
            {
                get { return _major; }
                set { _major = value; }
            }

            /// <summary>
            /// Gets or sets the minor version of the assembly encapsulated by this object
            /// </summary>
            internal int Minor
            {
                get { return _minor; }
                set { _minor = value; }
            }

            /// <summary>
            /// Gets or sets the revision version of the assembly encapsulated by this object
            /// </summary>
            internal int Revision
            {
                get { return _revision; }
                set { _revision = value; }
            }

            /// <summary>
            /// Gets or sets the build version of the assembly encapsulated by this object
            /// </summary>
            internal int Build
            {
                get { return _build; }
                set { _build = value; }
            }

            /// <summary>
            /// Gets or sets the culture of the assembly encapsulated by this object
            /// </summary>
            internal string Culture
            {
                get { return _culture; }
                set { _culture = value; }
            }

            /// <summary>
            /// The name group is greedy and ends at the last ", Version=" that fits. Culture
            /// accepts word characters and hyphens, e.g. "neutral" or "fr-FR"; anything after it,
            /// such as the public key token, is ignored.
            /// </summary>
            private static Regex _assemblyNameRegEx = new Regex(@"(?<name>.+), Version=(?<major>[0-9]+)\.(?<minor>[0-9]+)\.(?<revision>[0-9]+)\.(?<build>[0-9]+), Culture=(?<culture>[\w\-]+)");
        }

        /// <summary>
        /// Exact is the first member and thus the enum's default value.
        /// </summary>
        public enum MatchingLevel
        {
            Exact,
            None,
            GlobalAssembly
        }
        /// <summary>
        /// Keys are requested names exactly as the runtime passed them, so differently formatted
        /// names for the same assembly are cached separately.
        /// </summary>
        private static Dictionary<string, Assembly> _resolvedAssembliesByFullName = new Dictionary<string, Assembly>();
        private static string _currentlyLookedUpAssemblyName;
        private static bool _registered = false;
        private static object _syncRoot = new object();
    }
}
