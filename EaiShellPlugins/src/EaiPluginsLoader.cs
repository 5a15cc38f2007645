using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace Eai.Shell.Plugins
{
	/// <summary>
	/// Loads the plug-ins from the install folder: every public class of the folder's assemblies that
	/// derives from EaiPluginsExtension and has a constructor taking the loader.
	/// </summary>
	public class EaiPluginsLoader
	{
		private string _folder;
		private Hashtable _plugins = new Hashtable();

		/// <summary>Loader of the plug-ins of the install folder (the folder of this assembly)</summary>
		public EaiPluginsLoader()
			: this(Path.GetDirectoryName(typeof(EaiPluginsLoader).Assembly.Location))
		{
		}

		/// <summary>Loader of the plug-ins of the given folder</summary>
		public EaiPluginsLoader(string folder)
		{
			this._folder = folder;
		}

		/// <summary>The folder the plug-ins are loaded from</summary>
		public string Folder
		{
			get { return this._folder; }
		}

		/// <summary>
		/// Creates one instance of each plug-in class of the folder that implements or derives from
		/// the given type.
		/// </summary>
		public ICollection LoadPlugins(Type type)
		{
			ArrayList plugins = new ArrayList();
			foreach (Assembly assembly in _assemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || t.IsAbstract || !t.IsPublic || !typeof(EaiPluginsExtension).IsAssignableFrom(t) || !type.IsAssignableFrom(t))
						continue;
					ConstructorInfo ctor = t.GetConstructor(new Type[] { typeof(EaiPluginsLoader) });
					if (ctor != null)
						plugins.Add(ctor.Invoke(new object[] { this }));
				}
			}
			return plugins;
		}

		/// <summary>
		/// The plug-in of the given type (the first one found), created once per loader; null when the
		/// folder holds none.
		/// </summary>
		public object GetPlugin(Type type)
		{
			if (!this._plugins.ContainsKey(type))
			{
				object plugin = null;
				foreach (object o in LoadPlugins(type))
				{
					plugin = o;
					break;
				}
				this._plugins[type] = plugin;
			}
			return this._plugins[type];
		}

		/// <summary>The DUCS plug-in</summary>
		public IDUCSPlugIn DUCSPlugIn
		{
			get { return (IDUCSPlugIn)GetPlugin(typeof(IDUCSPlugIn)); }
		}

		/// <summary>The DADS-U plug-in</summary>
		public IDADSUPlugIn DADSUPlugIn
		{
			get { return (IDADSUPlugIn)GetPlugin(typeof(IDADSUPlugIn)); }
		}

		/// <summary>
		/// The .NET assemblies of the folder that reference this one; an assembly already loaded is
		/// taken as loaded, so its types stay the same.
		/// </summary>
		private ArrayList _assemblies()
		{
			ArrayList result = new ArrayList();
			string self = typeof(EaiPluginsLoader).Assembly.GetName().Name;
			if (this._folder == null || !Directory.Exists(this._folder))
				return result;
			ArrayList files = new ArrayList(Directory.GetFiles(this._folder, "*.dll"));
			files.AddRange(Directory.GetFiles(this._folder, "*.exe"));
			foreach (string file in files)
			{
				AssemblyName name;
				try { name = AssemblyName.GetAssemblyName(file); }
				catch (Exception) { continue; } // not a .NET assembly
				if (name.Name == self)
					continue;
				Assembly assembly = null;
				foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
					if (loaded.FullName == name.FullName)
						assembly = loaded;
				try
				{
					if (assembly == null)
						assembly = Assembly.LoadFrom(file);
					foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
						if (reference.Name == self)
						{
							result.Add(assembly);
							break;
						}
				}
				catch (Exception) { } // an assembly that can't be loaded holds no plug-in
			}
			return result;
		}
	}
}
