using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.FileManager
{
	/// <summary>
	/// Represents mapping between local directories and site url
	/// </summary>
	public class ValdazaMasterMapping : VallaraSerializableObject
	{
		/// <summary>
		/// Factory associated with this class.
		/// </summary>
		public class Factory : VallaraSerializableObject.Factory 
		{
			private readonly VallaraProperty _promptProperty;
			private readonly VallaraProperty _forceSync;
			private readonly VallaraProperty _refPath;

			public Factory (string name, Type tp)
				: base(name, tp)
			{
				// The collection's serialized name "ValdazaDirectoryMappings" must match the file
				// format. Its items are built by the directory-mapping factory.
				_promptProperty	= new VallaraProperty(this, "ValdazaDirectoryMappings", VallaraCollection.MakeDomain(ValdazaDirectoryMapping.FACTORY));
				_forceSync		= new VallaraProperty(this, "forceSync", VallaraBoolean.DefaultDomain);
				_refPath		= new VallaraProperty(this, "refPath", VallaraString.DefaultDomain);
			}

			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new ValdazaMasterMapping (ValdazaMasterMapping.FACTORY, parent);
			}
		}

		#region Instance methods and properties
		/// <summary>
		/// Create an instance of this class
		/// </summary>
		/// <param name="factory"></param>
		/// <param name="parent"></param>
		public ValdazaMasterMapping (Factory factory, object parent) : base(factory, parent)
		{
			// The collection exists from construction, so the getter never returns null and no
			// setter is needed.
			_valdazaDirectoryMappings = ValdazaDirectoryMapping.FACTORY.NewCollection();
		}

		/// <summary>
		/// Directory mappings performed.
		/// </summary>
		public VallaraCollection ValdazaDirectoryMappings
		{
			get		{ return _valdazaDirectoryMappings; }
		}

		/// <summary>
		/// Whether or not to force synchronization on every page request
		/// </summary>
		public bool ForceSync
		{
			get
			{
				return _forceSync;
			}
			set
			{
				_forceSync = value;
			}
		}

		/// <summary>
		/// The ref path
		/// </summary>
		public string RefPath
		{
			get
			{
				return _refPath;
			}
			set
			{
				_refPath = value;
			}
		}

		private bool _forceSync;
		private string _refPath;
		private VallaraCollection _valdazaDirectoryMappings;
		#endregion

		#region Static methods and properties
		/// <summary>
		/// Returns the factory
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaMasterMapping", typeof(ValdazaMasterMapping));
		#endregion
	}

}
