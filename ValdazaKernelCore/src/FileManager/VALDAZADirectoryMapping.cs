using System;

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Core.FileManager
{
	/// <summary>
	/// Represents a directory mapping item.
	/// </summary>
	public class ValdazaDirectoryMapping : VallaraSerializableObject
	{
		/// <summary>
		/// Factory associated with this class.
		/// </summary>
		public class Factory : VallaraSerializableObject.Factory 
		{
			private readonly VallaraProperty _nameProperty;
			private readonly VallaraProperty _localPathProperty;		
			private readonly VallaraProperty _urlPathProperty;
			private readonly VallaraProperty _mappingModeProperty;
			private readonly VallaraProperty _ignoreScanProperty;

			/// <summary>
			/// The property names declared here are the serialized names. The MappingPath value is
			/// stored under "mappingPath", and renaming it breaks existing mapping files.
			/// </summary>
			public Factory (string name, Type tp)
				: base(name, tp)
			{				
				_nameProperty			= new VallaraProperty(this, "name", VallaraString.DefaultDomain);
				_localPathProperty		= new VallaraProperty(this, "localPath", VallaraString.DefaultDomain);
				_urlPathProperty		= new VallaraProperty(this, "mappingPath", VallaraString.DefaultDomain);
				// The enum domain is built without null, so the mode must always be one of the
				// enum values.
				_mappingModeProperty	= new VallaraProperty(this, "mappingMode", VallaraCSharpEnum.Domain.MakeDomain(typeof(ValdazaMappingMode), false /*no null*/));
				_ignoreScanProperty		= new VallaraProperty(this, "ignoreScan", VallaraBoolean.DefaultDomain);
			}

			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new ValdazaDirectoryMapping (ValdazaDirectoryMapping.FACTORY, parent);
			}
		}

		#region Instance methods and properties
		/// <summary>
		/// Create an instance of this class
		/// </summary>
		/// <param name="factory"></param>
		/// <param name="parent"></param>
		public ValdazaDirectoryMapping (Factory factory, object parent)
			: base (factory, parent)
		{
		}

		/// <summary>
		/// 'Mapping name'
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}


		/// <summary>
		/// The local path to map
		/// </summary>
		public string LocalPath
		{
			get
			{
				return _localPath;
			}
			set
			{
				_localPath = value;
			}
		}

		/// <summary>
		/// The engine url required to access the directory mapping
		/// </summary>
		public string MappingPath
		{
			get
			{
				return _mappingPath;
			}
			set
			{
				_mappingPath = value;
			}
		}

		/// <summary>
		/// The mapping mode
		/// </summary>
		public ValdazaMappingMode MappingMode
		{
			get
			{
				return _mappingMode;
			}
			set
			{
				_mappingMode = value;
			}
		}

		/// <summary>
		/// Whether or not to ignore file rescans
		/// </summary>
		public bool IgnoreScan
		{
			get
			{
				return _ignoreScan;
			}
			set
			{
				_ignoreScan = value;
			}
		}

		private string _name;
		private string _localPath;
		private string _mappingPath;
		private ValdazaMappingMode _mappingMode;
		private bool _ignoreScan;
		#endregion


		#region Static methods and properties
		/// <summary>
		/// The factory associated with this class.
		/// </summary>
		public static Factory FACTORY = new Factory("ValdazaDirectoryMapping", typeof(ValdazaDirectoryMapping));
		#endregion
	}
}
