/*
 * Wraps a file-valued property of a Valdera entity. The entity keeps the file's stored path and
 * save date in two of its own properties, while the content is read and written by the registered
 * IPrinoraVFileManagerService. Instances are built only through the internal Create factory, which
 * binds the entity, the content property and the path and date properties, and takes the nested
 * Domain from the content property. Every save, get, delete and copy call passes this object to
 * the manager, which is fetched lazily from the service container and then cached. The nested
 * Domain holds the path template, file group name, column names and time to live, and compares and
 * converts values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.VFile
{
	////////////////////////////////////////////////////////////////////////
	/// <summary>
	///   Varchar file on VallaraMeta
	/// </summary>
	/// <remarks>
	///  A VFile is made with domain, property to create, path and save date
	/// </remarks>
	public class PrinoraVFile
	{
		#region Propriétés

		/// <summary>
		/// Content property of the entity; its domain is the one cast to Domain in Create.
		/// </summary>
		private VallaraProperty _vallaraProperty ;
		private Domain _domain;
        private VallaraBaseObject _entity;
        /// <summary>
        /// Entity properties that persist the stored location and the save date; they are read by
        /// Location, FileName and Date and written only by SaveEntity.
        /// </summary>
        private VallaraProperty _vallaraPropertyPath;
        private VallaraProperty _vallaraPropertyDate;

        private IPrinoraVFileManagerService _manager;

        public VallaraTimestamp Date
        {
            // Read straight from the entity's date property on every access; nothing is cached on
            // this object.
            get { return (VallaraTimestamp)_entity.GetPropertyValue(_vallaraPropertyDate); }
        }

        public String FileName
        {
            get
            {
                // An empty stored path becomes null, so callers see a single "no file" value.
                string str = VallaraString.NullIfEmpty((string)_entity.GetPropertyValue(_vallaraPropertyPath));
                if (str == null) return null;
                // Example: if the stored path ends with a separator followed by report.txt, the
                // text after the last separator, report.txt, is returned; a path with no separator
                // is returned whole.
                int index = str.LastIndexOf(PrinoraVFileManager.PATH_SEPARATOR);
                if (index == -1) return str;
                return str.Substring(index + 1);
            }
        }

        public string Location
        {
            get { return VallaraString.NullIfEmpty((string)_entity.GetPropertyValue(_vallaraPropertyPath)); }
        }

        public string AbsolutePath
        {
            // Computed by the static manager helper from this file each time it is read.
            get { return PrinoraVFileManager.GetAbsolutePath(this); }
        }

        internal Domain ThisDomain
        {
            get { return _domain; }
        }

        internal IPrinoraVFileManagerService Manager
        {
            get
            {
                // Resolved from the service container on first access and reused afterwards; if
                // the container returns null, the lookup is repeated on the next access.
                if (_manager == null)
                {
                    _manager = PrinoraServiceContainer.Instance.GetService<IPrinoraVFileManagerService>();
                }
                return _manager;
            }
        }

        public PrinoraVFileGroup FileGroup
        {
            get
            {
                // The group indexer prefers a group registered for the entity's world and
                // otherwise falls back to a group registered with no world, so null here means
                // neither exists.
                PrinoraVFileGroup fileGroup = Manager.FileGroups[ _domain.FileGroupName, _entity.World ];
                if (fileGroup == null)
                {
                    throw new VallaraException("VFile exception : the filegroup '" + _domain.FileGroupName + "' with world '" + _entity.World.Name + "' is not registered.");
                }
                return fileGroup;
            }
        }

        internal VallaraBaseObject Entity
        {
            get { return _entity; }
        }

        internal VallaraProperty Property
        {
            get { return _vallaraProperty; }
        }
		#endregion
		
		////////////////////////////////////////////////////////////////////////
		#region Construction

		// Cannot be created outside of the domain
		//
		private PrinoraVFile()
		{
		}

		#endregion
		
		////////////////////////////////////////////////////////////////////////
		#region Methodes
		public void Delete()
		{
            Manager.Delete(this);
		}

        public void SaveText(String data)
		{
			Manager.SaveText(this, data);
		}
		
        public void SaveText(String data, Encoding enc)
		{
			Manager.SaveText(this, data, enc);
		}

        public void SaveText(TextReader data, Encoding enc)
		{
			Manager.SaveText(this, data, enc);
		}

        public void SaveText(TextReader data)
		{
			Manager.SaveText(this, data);
		}

		public void SaveBytes(Byte[] data)
		{
			Manager.SaveBytes(this, data);
		}

		public void SaveStream(System.IO.Stream stream)
		{
			Manager.SaveStream(this, stream);
		}

        public String GetText(Encoding enc)
		{
			return Manager.GetText(this, enc);
		}

        public String GetText()
		{
			return Manager.GetText(this);
		}

		public Byte[] GetBytes()
		{
			return Manager.GetBytes(this);
		}

		public void CopyTo(System.IO.Stream stream)
		{
			Manager.CopyTo(this, stream);
		}

        public void CloneTo(PrinoraVFile vfileDest)
        {
            // Copies only this file's save date and location into the destination's entity
            // properties; this method reads and writes no content, so both entities then hold the
            // same location string.
            vfileDest.SaveEntity(this.Date, this.Location);
        }

        #endregion

        #region Internal Support methods
        /// <summary>
        /// The domain is taken from the content property; that property's domain must be a
        /// PrinoraVFile.Domain or the cast throws.
        /// </summary>
        internal static PrinoraVFile Create(VallaraBaseObject entity, VallaraProperty vallaraProp, VallaraProperty vallaraPropPath, VallaraProperty vallaraPropDate)
        {
            // An object initializer is used because the constructor is private; Create is the only
            // shown way to build an instance.
            PrinoraVFile vf = new PrinoraVFile()
            {
                _entity = entity,
                _vallaraProperty = vallaraProp,
                _vallaraPropertyDate = vallaraPropDate,
                _vallaraPropertyPath = vallaraPropPath,
                _domain = (Domain)vallaraProp.Domain
            };
            return vf;
        }

        internal void SaveEntity(VallaraTimestamp time, string path)
        {
            // Only updates the entity's property values; nothing is written to storage here.
            _vallaraPropertyDate.SetInstanceValue(_entity, time);
            _vallaraPropertyPath.SetInstanceValue(_entity, path);
        }

        #endregion

        #region Domain

        ////////////////////////////////////////////////////////////////////
		/// <summary>
		///  Domain defining a VFile property
		/// </summary>
        public class Domain : VallaraDomain
		{
			/// <summary>
			/// Settings fixed at construction and only exposed by this class; the file group name
			/// is what PrinoraVFile.FileGroup uses to pick the storage group.
			/// </summary>
			private String _pathTemplate;
			private String _fileGroupName;
            private VallaraDuration _Ttl;
            private string _columnDateName;
            private string _columnPathName;

			////////////////////////////////////////////////////////////////////
			//  Construction

            protected Domain(string pathTemplate, string fileGroupName
                , string colDateName, string colPathName, VallaraDuration ttl)
				: base(VallaraTypeCode.Custom, typeof(PrinoraVFile), null, false)
			{
				_pathTemplate = pathTemplate;
				_fileGroupName = fileGroupName;
                _Ttl = ttl;

                _columnDateName = colDateName;
                _columnPathName = colPathName;
			}

            public String ColumnDateName
            {
                get { return _columnDateName; }
            }

            public String ColumnPathName
            {
                get { return _columnPathName; }
            }

            public String PathTemplate
            {
                get { return _pathTemplate; }
            }

			public String FileGroupName
			{
				get { return _fileGroupName; }
			}

            public VallaraDuration TimeToLive
            {
                get { return _Ttl; }
            }


            ////////////////////////////////////////////////////////////////////
			//  Operations

            public static Domain Make(string pathTemplate, string fileGroup, string columnDateName, string columnPathName, VallaraDuration ttl)
            {
                // Public entry point, needed because the constructor is protected.
                return new Domain(pathTemplate, fileGroup, columnDateName, columnPathName, ttl);
            }

			////////////////////////////////////////////////////////////////////
			//  Inherited
			
			public override object ConvertValue(object val)
			{
				// No conversion is offered: only null or an existing PrinoraVFile passes through
				// unchanged.
				if (val == null || val is PrinoraVFile) 
					return val;
				
                // Any other value, a path string included, raises an internal error that names its
                // runtime type.
                throw VallaraCore.InternalError("Cannot convert to PrinoraVFile: " + val + ", class=" + val.GetType());
			}

			public override int CompareValues(object val1, object val2)
			{
				PrinoraVFile v1 = (PrinoraVFile) val1;
				PrinoraVFile v2 = (PrinoraVFile) val2;

				// Reference equality returns 0 at once, which also covers two nulls; otherwise
				// null sorts before any file, then files order by location, and ties on location
				// are broken by the timestamp domain's comparison of Date.
				if ((object) v1 == (object) v2) 
					return 0;
				
				if (v1 == null) 
					return -1;
				
				if (v2 == null) 
					return 1;

                int cmp = VallaraString.DefaultDomain.CompareValues(v1.Location, v2.Location);
				if (cmp != 0) 
					return cmp;
				
                return VallaraTimestamp.DefaultDomain.CompareValues(v1.Date, v2.Date);
			}

            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                // A file value has no SQL column type of its own, so mapping it to SQL through
                // this domain always throws.
                throw new Exception("PrinoraVFile doesn't have Sql type");
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                throw new Exception("PrinoraVFile doesn't have Sql value");
            }

			////////////////////////////////////////////////////////////////////
			// Value converting
			////////////////////////////////////////////////////////////////////
			
            public override Object ParseValue(String val)
			{
                // Text parsing is not supported, so a file value cannot be built from a string
                // through this domain.
                throw new NotSupportedException();
			}
			
		}
		#endregion
	}
}
