using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace Eai.Shell.Kernel
{
	/// <summary>
	/// Finds the extensions in the install folder (the folder of this assembly): the classes of
	/// the folder's assemblies that derive from a given type.
	/// </summary>
	public class EaiLoader
	{
		private string _folder;

		/// <summary>Loader of the install folder</summary>
		public EaiLoader()
			: this(Path.GetDirectoryName(typeof(EaiLoader).Assembly.Location))
		{
		}

		/// <summary>Loader of the given folder</summary>
		public EaiLoader(string folder)
		{
			this._folder = folder;
		}

		/// <summary>The folder the extensions are loaded from</summary>
		public string Folder
		{
			get { return this._folder; }
		}

		/// <summary>
		/// Creates one instance of each extension class of the folder that derives from the given type,
		/// through its constructor taking the loader.
		/// </summary>
		public ICollection LoadExtensions(Type type)
		{
			ArrayList extensions = new ArrayList();
			foreach (Type t in FindTypes(type))
			{
				if (!typeof(EaiExtension).IsAssignableFrom(t))
					continue;
				ConstructorInfo ctor = t.GetConstructor(new Type[] { this.GetType() });
				if (ctor != null)
					extensions.Add(ctor.Invoke(new object[] { this }));
			}
			return extensions;
		}

		/// <summary>
		/// The non-abstract top-level classes (internal ones too) of the folder's assemblies that derive from (or implement)
		/// the given type. Only the assemblies that hold the type or reference its assembly are looked
		/// at; an assembly already loaded is taken as loaded, so its types stay the same.
		/// </summary>
		public ICollection FindTypes(Type type)
		{
			ArrayList result = new ArrayList();
			if (this._folder == null || !Directory.Exists(this._folder))
				return result;
			string holder = type.Assembly.GetName().Name;
			ArrayList files = new ArrayList(Directory.GetFiles(this._folder, "*.dll"));
			files.AddRange(Directory.GetFiles(this._folder, "*.exe"));
			foreach (string file in files)
			{
				AssemblyName name;
				try { name = AssemblyName.GetAssemblyName(file); }
				catch (Exception) { continue; } // not a .NET assembly
				Assembly assembly = null;
				foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
					if (loaded.FullName == name.FullName)
						assembly = loaded;
				Type[] types;
				try
				{
					if (assembly == null)
						assembly = Assembly.LoadFrom(file);
					if (name.Name != holder && !_references(assembly, holder))
						continue;
					try { types = assembly.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
				}
				catch (Exception) { continue; } // an assembly that can't be loaded holds no extension
				foreach (Type t in types)
					if (t != null && t.IsClass && !t.IsAbstract && !t.IsNested && type.IsAssignableFrom(t))
						result.Add(t);
			}
			return result;
		}

		private static bool _references(Assembly assembly, string name)
		{
			foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
				if (reference.Name == name)
					return true;
			return false;
		}
	}
}
