/*
 * Gives out one shared ResourceManager per assembly and base name from a single lazily created
 * instance. Both lookups build the same uppercase key from the assembly's CodeBase and the base
 * name, check the pool under a lock, and create and store a manager only on a miss.
 */
using System;
using System.Reflection;
using System.Resources;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Globalization
{
	/// <summary>Le équivalent ResourceManager de VallaraTemplateCache. Ici on fournit directement des "ressources managers" plutot
	/// que le chargement de templates.
	/// </summary>
	public sealed class VallaraResourceManagerPool
	{
		private static VallaraResourceManagerPool _rm;
		private readonly VallaraHashtable _pool;

		private VallaraResourceManagerPool()
		{
			_pool = new VallaraHashtable();
		}

		/// <summary>
		/// Created on first access, under a lock on the type, so concurrent first calls still share
		/// one instance.
		/// </summary>
		public static VallaraResourceManagerPool Instance
		{
			get
			{
				lock (typeof(VallaraResourceManagerPool))
				{
					if (_rm == null) _rm = new VallaraResourceManagerPool();
					return _rm;
				}
			}
		}

		public ResourceManager GetResourceManager(string baseName, Assembly assembly)
		{
			// The key is upper-cased, so base names that differ only in case share one manager.
			string key = assembly.CodeBase + "#" + baseName;
			key = key.ToUpper();
			lock (_pool.SyncRoot)
			{
				ResourceManager rm = (ResourceManager)_pool[key];
				if (rm == null)
				{
					rm = new ResourceManager(baseName, assembly);
					_pool[key] = rm;
				}
				return rm;
			}
		}

		/// <summary>
		/// Uses the type's full name as the base name, so this overload and the string overload
		/// return the same cached manager when that name matches.
		/// </summary>
		public ResourceManager GetResourceManager(Type resourceSource)
		{
			Assembly assembly = resourceSource.Assembly;
			string baseName = resourceSource.FullName;
			string key = assembly.CodeBase + "#" + baseName;
			key = key.ToUpper();
			lock (_pool.SyncRoot)
			{
				ResourceManager rm = (ResourceManager)_pool[key];
				if (rm == null)
				{
					rm = new ResourceManager(resourceSource);
					_pool[key] = rm;
				}
				return rm;
			}
		}
	}
}
