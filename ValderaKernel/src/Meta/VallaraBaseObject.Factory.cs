#region Using directives

using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Runtime.Remoting.Messaging;
using System.Collections.Generic;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Security;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Remoting;

#endregion

namespace Valdera.Kernel.Meta
{
	/// <remarks>
	/// This is the equivalent to a Ubikernel object.
	/// </remarks>
	public abstract partial class VallaraBaseObject : VallaraKernelObject, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance
	{
		#region Class side

		#region Factory
		public abstract partial class Factory : VallaraInterface
		{
			#region Fields, properties and methods

			#region properties

			#region MakeKeys
			protected VallaraIndex MakePrimaryKey(string name, VallaraProperty[] props, string nativeId)
			{
				// A class may declare only one primary key, so a second call is an error instead
				// of a replacement.
				if (_primaryKey != null)
					throw VallaraCore.InternalError("duplicate primary key for " + Name + ": " + name);

				// The identity properties are recorded before the index is built from the same
				// property array.
				SetIdentityProperties(props);
				_primaryKey = new VallaraIndex(this, name, props, true, false, nativeId);
				_primaryKey.SetIsPrimaryKey(true);
				return _primaryKey;

			}
			protected VallaraIndex MakePrimaryKey(string name, params VallaraProperty[] props)
			{
				return MakePrimaryKey(name, props, "");
			}

			public VallaraIndex SecondaryKey
			{
				get { return _secondaryKey; }
			}

			protected VallaraIndex MakeSecondaryKey(VallaraProperty[] props, bool useAscendingSortOrder)
			{
				// Only one secondary key is allowed per class. It is always unique and always
				// named "IdxSecondaryKey".
				if (_secondaryKey != null)
					throw VallaraCore.InternalError("duplicate secondary key for " + Name);

				_secondaryKey = new VallaraIndex(this, "IdxSecondaryKey", props, true, true, "", useAscendingSortOrder);
				_secondaryKey.SetIsSecondaryKey();
				return _secondaryKey;
			}

			protected VallaraIndex MakeSecondaryKey(VallaraProperty[] props)
			{
				return MakeSecondaryKey(props, true);
			}
			#endregion

			public int AllocateExtension()
			{
				// This is a post-increment, so the first caller gets 0, the next gets 1, and so
				// on.
				return _extensionCount++;
			}

			#region sequences
			protected void AddSequence(VallaraSequenceObject.SequenceContext sequenceContext, VallaraProperty sequenceProperty)
			{
				// The context name must be non-empty. Contexts also serve as dictionary keys, so
				// registering the same context twice overwrites its property while the list keeps
				// a duplicate entry.
				VallaraCore.Assert(!string.IsNullOrEmpty(sequenceContext.Name));
				_sequenceContexts.Add(sequenceContext);
				_sequencePropertyByContext[sequenceContext] = sequenceProperty;
			}

			protected void AddSequence(string sequenceName, VallaraProperty sequenceProperty)
			{
				AddSequence(new VallaraSequenceObject.SequenceContext(sequenceName), sequenceProperty);
			}

			protected void SetSequence(VallaraSequenceObject.SequenceContext sequenceContext, VallaraProperty sequenceProperty)
			{
				// SetSequence is only valid as the first sequence of the class. Use AddSequence to
				// declare more than one.
				VallaraCore.Assert(_sequenceContexts.Count == 0);
				AddSequence(sequenceContext, sequenceProperty);
			}

			protected void SetSequence(string sequenceName, VallaraProperty sequenceProperty)
			{
				SetSequence(new VallaraSequenceObject.SequenceContext(sequenceName), sequenceProperty);
			}

			public bool SupportsSequences
			{
				get { return _sequenceContexts.Count > 0; }
			}

			public IEnumerable<VallaraSequenceObject.SequenceContext> SequenceContexts
			{
				get { return _sequenceContexts; }
			}

			public VallaraProperty GetSequenceProperty(VallaraSequenceObject.SequenceContext context)
			{
				VallaraProperty property;
				// An unknown context yields null rather than an exception.
				if (!_sequencePropertyByContext.TryGetValue(context, out property))
					return null;
				return property;
			}

			/// <summary>
			/// Gets (temporaly) the sequence if there IS one.
			/// </summary>
			/// <exception cref="VallaraException">If there are more then one sequence.</exception>
			[Obsolete("Use GetSequenceProperty(..) instead.", true)]
			internal VallaraProperty SequenceProperty
			{
				get
				{
					// The compiler rejects any use of this property. It only answers for zero or
					// one sequence.
					switch (_sequenceContexts.Count)
					{
						case 0:
							return null;
						case 1:
							return _sequencePropertyByContext[_sequenceContexts[0]];
						default:
							throw new VallaraException("More than one sequence is defined.");
					}
				}
			}
			#endregion
			#region Recoverring identity

			/// <summary>
			/// This methods displays the identity of an object.
			/// This is used for debugging purpose, typically to add
			/// information into an exception.
			/// You MUST present the object, and transmit data
			/// to the client in its human readable version.
			/// </summary>
			public string RecoverFromObject(VallaraKernelObject obj)
			{
				StringBuilder sb = new StringBuilder();
				try
				{
					sb.Append("class=" + Name);
					foreach (VallaraProperty prop in Properties)
					{
						// Disabled properties are skipped here, in the same order
						// RecoverFromSerialized expects.
						if (!prop.IsEnabled) continue;
						sb.Append(" " + prop.Name);
						object val = obj.GetPropertyValue(prop);
						sb.Append("=" + val);
					}
				}
				catch (Exception exc)
				{
					// Any failure is logged and appended rather than rethrown, because this text
					// is built while another exception is being reported. Whatever was collected
					// before the failure is kept.
					VallaraLog.Exception(exc);
					sb.Append(VallaraException.GetMessage(exc) ?? "");
				}
				return sb.ToString();
			}

			/// <summary>
			/// This methods displays the identity of an object.
			/// This is used for debugging purpose, typically to add
			/// information into an exception.
			/// You MUST present the object, and transmit data
			/// to the client in its human readable version.
			/// </summary>
			public string RecoverFromSerialized(string s)
			{
				StringBuilder sb = new StringBuilder();
				try
				{
					sb.Append("class=" + Name);
					int off = 0;
					foreach (VallaraProperty prop in Properties)
					{
						if (!prop.IsEnabled) continue;
						sb.Append(" " + prop.Name);
						// Each enabled property is expected as one "<value>" group, in the same
						// order as Properties and with no separators. For example, "<12><abc>"
						// gives "class=X A=12 B=abc". If the string runs out early, the indexer
						// throws, and the catch below reports it.
						if (s[off] != '<') throw new VallaraException("bad format: '<' expected: " + s.Substring(off));
						int offEnd = s.IndexOf('>', off + 1);
						// IndexOf returns -1 when no '>' follows, and that is the only way offEnd
						// can be at or below off.
						if (offEnd <= off) throw new VallaraException("bad format: '>' expected: " + s.Substring(off));
						string str = s.Substring(off + 1, offEnd - (off + 1));
						sb.Append("=" + str);
						off = offEnd + 1;
					}
				}
				catch (Exception exc)
				{
					VallaraLog.Exception(exc);
					// The raw string is appended after the error message so the unparsed input
					// stays visible in the diagnostic.
					sb.Append(VallaraException.GetMessage(exc) + ": " + s);
				}
				return sb.ToString();
			}
			#endregion
			#endregion
			#endregion

			#region Schema update

			/// <summary>
			/// This returns true if this VallaraKernelObject defines a patch
			/// to update a specific version of the schema to the current version
			/// </summary>
			/// <returns></returns>
			protected internal virtual bool DefinesUserDefinedSchemaPatch(IVallaraInformation fromInfo)
			{
				return false;
			}

			/// <summary>
			/// Should be overriden if the schema creation requires special arangements.
			/// This default method implementation does nothing.
			/// </summary>
			/// <param name="cnx">The current connection.</param>
			/// <param name="cache">The cache that is "harvested" to extract additionnal information.</param>
			/// <param name="tableName">The table in question.</param>
			/// <param name="sqlCommands">The list of SQL commands to create this table.</param>
			protected internal virtual void UserDefinedSchemaPatch(
				IVallaraInformation fromInfo, VallaraSqlConnection cnx, VallaraCache cache, string tableName, IList<string> sqlCommands)
			{
			}
			#endregion

			#region schema fixes

			internal virtual void Upgrade(VallaraCache cache, ICollection<string> sqlFixes, Version fromVersion, Version toVersion)
			{
			}

			protected internal virtual void BeforeFixColumn(
				PrinoraSqlDialect dialiect, VallaraCache cache, VallaraProperty prop, ICollection<string> sqlFixes)
			{
			}
			#endregion

			#region SQL view
			/// <summary>
			/// By default, no limit (-1)
			/// </summary>
			protected internal virtual int QueryLimit
			{
				// A limit of -1 means the query count is not limited.
				get { return -1; }
			}

			protected internal bool SupportsSystemTimestamps
			{
				get { return _supportsSystemTimestamps; }
				protected set { _supportsSystemTimestamps = value; }
			}

			public VallaraProperty ModificationStampProperty
			{
				get { return _modificationStampProperty; }
				protected set { _modificationStampProperty = value; }
			}

			public VallaraProperty CreationStampProperty
			{
				get { return _creationStampProperty; }
				protected set { _creationStampProperty = value; }
			}

			protected internal bool IsSqlView
			{
				get { return _isSqlView; }
				protected set { _isSqlView = value; }
			}
			#endregion

			#region Misc marker

			protected internal virtual bool StandsForValue
			{
				get { return false; }
			}
			#endregion
			#region Is vs. table

			internal bool IsRoot
			{
				get { return _isRoot; }
			}

			protected internal void SetIsRoot()
			{
				_isRoot = true;
			}

			public bool HasTable
			{
				// Root, manager and abstract classes have no physical table of their own.
				get { return !_isRoot && !IsManager && !IsAbstract; }
			}

			#endregion
			#region precious

			protected internal void SetPrecious()
			{
				_isPrecious = true;
			}

			public bool IsPrecious
			{
				get { return _isPrecious; }
			}


			#endregion

			#region Table name

			[Obsolete("Use TableName setter instead")]
			protected internal void SetTableName(string name)
			{
				TableName = name;
			}

			public string GetTableName(PrinoraSqlConnectionInfo connectionInfo)
			{
				return GetTableName(connectionInfo, connectionInfo.Dialect.HasExtraColumns());
			}

			public string GetTableName(PrinoraSqlConnectionInfo connectionInfo, bool prefixed)
			{
				if (prefixed)
				{
					// The class's own schema wins over the connection schema, and the table prefix
					// always sits between the schema and the short name. For example, schema "S",
					// prefix "P_" and table "Orders" give "S.P_Orders". Without any schema the
					// result is "P_Orders".
					return
						_schemaName != null ?
							_schemaName + "." + connectionInfo.TablePrefix + _shortTableName :
							!String.IsNullOrEmpty(connectionInfo.SchemaName) ?
								connectionInfo.SchemaName + "." + connectionInfo.TablePrefix + _shortTableName :
								connectionInfo.TablePrefix + _shortTableName;
				}
				else
				{
					string schemaPrefix = String.Empty;
					if (_schemaName != null)
						schemaPrefix = _schemaName + ".";
					else if (!String.IsNullOrEmpty(connectionInfo.SchemaName))
						schemaPrefix = connectionInfo.SchemaName + ".";

					// The unprefixed form uses the original table names. With several tables it
					// returns a FROM-style list with aliases, such as "S.A T1, S.B T2". These
					// aliases must match the "T" + (OriginalJoinIndex + 1) qualifiers built in
					// MapOriginalPropertyName.
					if (_originalTableNames.Length == 1)
					{
						return schemaPrefix + _originalTableNames[0];
					}
					else
					{
						StringBuilder result = new StringBuilder();
						for (int i = 0; i < _originalTableNames.Length; i++)
						{
							if (i > 0) result.Append(", ");
							result.Append(schemaPrefix + _originalTableNames[i]);
							result.Append(" T" + (i + 1));
						}
						return result.ToString();
					}
				}
			}

			/// <summary>
			/// Gets and sets table name.
			/// </summary>
			public string TableName
			{
				get { return _tableName; }
				protected internal set
				{
					_tableName = value;
					// For a null or empty name, both the short name and the schema are reset so
					// that no stale schema survives a rename.
					if (string.IsNullOrEmpty(_tableName))
					{
						_schemaName = null;
						_shortTableName = _tableName;
					}
					else
					{
						// The name is split at the first dot only. "dbo.Orders" gives schema "dbo"
						// and short name "Orders", while "a.b.c" gives schema "a" and short name
						// "b.c". GetTableName relies on _schemaName being null when there is no
						// dot.
						int i = _tableName.IndexOf('.');
						if (i == -1)
						{
							_schemaName = null;
							_shortTableName = _tableName;
						}
						else
						{
							_schemaName = _tableName.Substring(0, i);
							_shortTableName = _tableName.Substring(i + 1);
						}
					}
				}
			}
			#endregion

			#region AllowsDirectUpdate

			/// <summary>
			/// Indicates that class allows direct update with VallaraAutoUpdateContext,
			/// you should call <see cref="Valdera.Kernel.Meta.VallaraLayerDescriptor.AddDirectUpdate">Add to layer direct update</see> 
			/// method to make object <see cref="Valdera.Kernel.Meta.VallaraLayerDescriptor.IsDirectUpdate">direct updatable</see>
			/// </summary>
			protected internal void SetAllowsDirectUpdate()
			{
				_allowsDirectUpdate = true;
			}

			/// <summary>
			/// Indicates if class allows direct updates.
			/// You should call <see cref="Valdera.Kernel.Meta.VallaraLayerDescriptor.AddDirectUpdate">Add to layer direct update</see> 
			/// method to make object <see cref="Valdera.Kernel.Meta.VallaraLayerDescriptor.IsDirectUpdate">direct updatable</see>
			/// See <see cref="VallaraAutoUpdateContext"/>.
			/// </summary>
			internal bool AllowsDirectUpdate
			{
				get { return _allowsDirectUpdate; }
			}
			#endregion

			#region WSDL

			protected internal bool DefinesAtLeastOneDomainParameter
			{
				get { return _definesAtLeastOneDomainParameter; }
				protected set { _definesAtLeastOneDomainParameter = value; }
			}
			#endregion

			#region MultiTables
			public string[] OriginalTableNames
			{
				get { return _originalTableNames; }
			}

			protected void SetOriginalTableName(string name)
			{
				_originalTableNames = new string[] { name };
			}

			protected internal void SetOriginalTableNames(string[] names, string join)
			{
				_originalTableNames = names;
				_originalTableJoin = join;
			}
			#endregion

			#region TransferMode

			public bool IsExport
			{
				get { return (_transferMode & VallaraClass.TransferModeEnum.Export) != 0; }
			}

			public bool IsImport
			{
				get { return (_transferMode & VallaraClass.TransferModeEnum.Import) != 0; }
			}

			public bool IsExtra
			{
				get { return (_transferMode & VallaraClass.TransferModeEnum.Extra) != 0; }
			}

			public VallaraClass.TransferModeEnum TransferMode
			{
				get { return _transferMode; }
				set { _transferMode = value; }
			}
			#endregion

			#region toRemote/fromRemote
			protected internal override object ToRemote(object val)
			{
				// Markers provide their own remote key. Value-like classes travel as they are, and
				// all other objects are replaced by their remote key.
				if (val == null) return null;
				if (val is PrinoraMarker) return ((PrinoraMarker)val).GetRemoteKey();

				return
					StandsForValue ?
						val :
						((VallaraBaseObject)val).RemoteKey;
			}

			internal object ToRemote(VallaraBaseObject instance, VallaraIndex index, VallaraProperty[] properties)
			{
				// For value-like classes, the instance itself is returned, even when it is null.
				if (StandsForValue) return instance;
				if (instance == null) return null;
					return instance.GetRemoteKey(index, properties);
			}

			protected internal override object FromRemote(PrinoraRemoteAgent agent, object val)
			{
				// Only key-based values need an agent to be resolved back into objects. Value-like
				// classes come back unchanged.
				if (StandsForValue) return val;
				VallaraCore.Assert(!(agent == null));
				return agent.ResolveRemoteKey((VallaraRemoteKey)val);
			}
			#endregion

			#region property re-typing
			protected void ReTypeProperty(VallaraProperty property, VallaraDomain newDomain)
			{
				// Only properties declared by this class may be re-typed, not inherited ones.
				VallaraCore.Assert(property.DeclaringClass == this);
				property.Domain = newDomain;
			}
			#endregion

			#region property access
			/// <summary>
			/// Matching is case-insensitive because the caller upper-cases the name, and the column
			/// names are upper-cased here. A multicolumn property's sub-columns carry its column
			/// name as a prefix joined by "_". For example, ADDR with sub-property CITY matches
			/// "ADDR_CITY". If the prefix matches but no sub-column does, the search goes on with
			/// the next property instead of failing.
			/// </summary>
			static VallaraProperty _getPropertyByColumnName(string upName, VallaraProperty[] properties, string prefix)
			{
				foreach (VallaraProperty prop in properties)
				{
					string name = prop.ColumnName.ToUpper();
					if (prefix != null) name = prefix + "_" + name;
					if (prop.IsMulticolumn && upName.StartsWith(name))
					{
						// A multicolumn property's domain must be a factory; this cast assumes
						// that.
						var sub = (VallaraBaseObject.Factory)prop.Domain;
						VallaraProperty p2 = _getPropertyByColumnName(upName, sub.Properties, name);
						if (p2 != null) return p2;
					}
					else
					{
						if (name.Equals(upName)) return prop;
					}
				}
				return null;
			}

			public VallaraProperty GetPropertyByIndex(int index)
			{
				foreach (VallaraProperty prop in Properties)
				{
					if (prop.ValueOffset == index)
						return prop;
				}
				return null;
			}

			public VallaraProperty GetPropertyByColumnName(string name)
			{
				var upName = name.ToUpper();
				return _getPropertyByColumnName(upName, Properties, null);
			}
			#endregion

			#region value type
			/// <summary>
			/// This method ensures that the given object has a valid value.
			/// The default Implementation of that method accepts only instance of
			/// VallaraClass, or null.
			/// You can override that method in derived types such as VallaraBoolean
			/// to accept different various syntaxes.
			/// </summary>
			/// <param name="val">The candidate value.</param>
			/// <returns>The validated value.</returns>
			public override object ConvertValue(object val)
			{
				if (val == null)
					return null;
				if (val is VallaraBaseObject)
					return val;
				throw VallaraCore.InternalError("Cannot convert : " + val);
			}
			#endregion

			#region comparison
			public sealed override int CompareValues(object val1, object val2)
			{
				// The same reference, including two nulls, compares equal, and null sorts before
				// any object.
				if (val1 == val2) return 0;
				if (val1 == null) return -1;
				if (val2 == null) return 1;
				return ((VallaraBaseObject)val1).CompareTo((VallaraBaseObject)val2);
			}
			#endregion

			#region VitalRelationship
			internal ArrayList VitalRelationshipFactories
			{
				get
				{
					ArrayList res = new ArrayList();
					foreach (VallaraProperty prop in Properties)
					{
						if (!prop.IsVitalRelationship)
							continue;

						// A vital relationship property is expected to wrap an index expression.
						// The result lists the class that declares that index, one entry per
						// property, so duplicates are possible.
						var ie = (VallaraIndexExpression)prop.Expression.SubExpression;
						VallaraIndex idx = ie.Index;
						VallaraBaseObject.Factory f = idx.DeclaringClass;
						res.Add(f);
					}
					return res;
				}
			}
			#endregion
			#region New collection

			/// <summary>
			/// This method returns an empty collection that can be populated
			/// with instances of this factory.
			/// The collection is supposed to be sorted, under the condition that the primary index
			/// is standard on the called-domain fields. It means that no explicit sort field
			/// is specified.
			/// </summary>
			/// <returns>An empty collection tied to this factory.</returns>
			public VallaraCollection NewSortedCollection()
			{
				// The collection sorts by the primary key expressions, so the class must have a
				// primary key.
				return VallaraCollection.ForDomain(this, this.PrimaryKey.Expressions, 0);
			}

			/// <summary>
			/// This method makes a builder used to populate
			/// collection.  If sorted is true, the collection builder
			/// is able to add elements without a specific index,
			/// because the index is supposed to exist anyway. In other terms,
			/// the sorted collection should natively sort its element without the need
			/// any specific hints.
			/// </summary>
			[Obsolete("use NewCollection() or NewSortedCollection instead")]
			public override VallaraCollection.Builder NewCollectionBuilder(bool sorted)
			{
				if (sorted)
					return new VallaraCollection.Builder(this, this.PrimaryKey.Expressions, 0);
				else
					return new VallaraCollection.Builder(this);
			}
			#endregion


			#region Flat mode
			/// <summary>
			/// This method is called by derived factories to set the description for the "standard" flat mode
			/// of this class.
			/// If the class wants to support the standard flat mode, the methods All, FindOne and Find with
			/// no arguments should be implemented and call the Query() method of this class, with the
			/// appropriate parameters.
			/// </summary> 
			/// <param name="format">The format.</param>
			/// <param name="count">The number of columns used in various formats.</param>
			protected void SetFlatFormat(VallaraClass.FlatModeEnum format, int count, string prefix)
			{
				_flatCount = count;
				_flatFormat = format;
				_flatPrefix = prefix;
			}

			protected void SetFlatFormat(VallaraClass.FlatModeEnum format, int count)
			{
				SetFlatFormat(format, count, null);
			}
			#endregion

			#region Table columns

			public VallaraProperty[] TableColumns
			{
				get
				{
					// The column list is built once under a lock and then cached. Building it also
					// assigns ColumnIndex to each column (0, 1, 2, ... among the columns kept), so
					// ColumnIndex is meaningful only after TableColumns has been read once.
					// Properties added later are not picked up.
					lock (this)
					{
						if (_allColumns == null)
						{
							var props = new List<VallaraProperty>();
							int i = 0;
							foreach (VallaraProperty p in Properties)
							{
								if (!_isTableColumn(p)) continue;
								props.Add(p);
								p.ColumnIndex = i;
								i++;
							}

							_allColumns = props.ToArray();
						}
					}
					return _allColumns;
				}
			}

			/// <summary>
			/// Verifies if the given property represent a physical column, and do not require
			/// special handling such as custom mapping.
			/// </summary>
			private static bool _isTableColumn(VallaraProperty property)
			{
				// Only stored, enabled, third-party columns without an expression count as
				// physical columns. Computed and volatile properties are excluded.
				return !property.IsVolatile && property.IsThirdPartyColumn && property.IsEnabled &&
					   property.ExpressionStr == null;
			}

			[Obsolete("Use TableColumns property instead", true)]
			public VallaraProperty[] GetTableColumns(bool includeSystem)
			{
				throw new VallaraException("Obsolete method");
			}
			#endregion

			#region Original names
			protected internal void SetOriginalNames(string[] names)
			{
				if (_propertiesByOriginalName == null)
					_propertiesByOriginalName = new VallaraHashtable();
				// The array holds pairs of original name and mapped name, for example { "OLD",
				// "NEW" }. An odd length makes names[i + 1] throw on the last pair. Calls must
				// happen before Verify, because Verify makes the table read-only.
				for (int i = 0; i < names.Length; i += 2)
					_propertiesByOriginalName[names[i]] = names[i + 1];
			}

			internal string MapOriginalPropertyName(VallaraProperty prop)
			{
				string name = prop.OriginalName;
				if (_propertiesByOriginalName != null)
				{
					string mapped = (string)_propertiesByOriginalName[name];
					if (mapped != null) name = mapped;
				}
				// With several original tables, the column is qualified with its table alias. For
				// example, OriginalJoinIndex 1 gives "T2.NAME".
				if (_originalTableNames.Length > 1)
					return "T" + (prop.OriginalJoinIndex + 1) + "." + name;
				return name;
			}
			#endregion

			#region Verification
			public override void Verify()
			{
				// Every class that owns a table must declare a primary key before verification.
				VallaraCore.Assert(!HasTable || PrimaryKey != null);
				base.Verify();
				if (_propertiesByOriginalName != null)
					_propertiesByOriginalName.SetReadOnly();
			}
			#endregion

			#region SQL values
			public override string GetSqlTypeString(PrinoraSqlDialect dialect)
			{
				throw VallaraCore.InternalError("Unsupported SQL object type");
			}

			public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
			{
				throw VallaraCore.InternalError("Unsupported SQL object type");
			}
			#endregion

			#region Formatting
			public override string FormatValue(object val)
			{
				var obj = val as VallaraBaseObject;
				// Only in-memory objects are rendered as XML; objects on other layers use the base
				// formatting.
				if (obj != null && obj.Layer == VallaraBaseObject.LayerEnum.Memory)
					return obj.ToXmlString();
				return base.FormatValue(val);
			}

			public override object ParseValue(string s)
			{
				// Both an empty string and the literal "NULL" parse to null, so FormatValue output
				// for a null value round-trips.
				if (string.IsNullOrEmpty(s) || s.Equals("NULL"))
					return null;
				XmlDocument doc = VallaraXml.ParseXml(s);
				return NewInstance(doc);
			}
			#endregion

			#region Xml values
			public override void WriteXmlValue(XmlElement elt, string name, object val, bool forceXmlElement)
			{
				var obj = val as VallaraBaseObject;
				// Nothing is written for null values or objects outside the Memory layer, so
				// ReadXmlValue will find no element for them.
				if (obj == null || obj.Layer != VallaraBaseObject.LayerEnum.Memory)
					return;
				XmlElement child = elt.OwnerDocument.CreateElement(name);
				elt.AppendChild(child);
				WriteXmlProperties(child, obj);
			}

			public override object ReadXmlValue(VallaraBaseWorld world, object parent, XmlElement elt, string name, bool forceXmlElement)
			{
				if (!StandsForValue)
					return base.ReadXmlValue(world, parent, elt, name, forceXmlElement);

				XmlElement child = VallaraXml.SelectChildElement(elt, name);
				if (child == null)
					return null;
				// For the abstract factory, the named element only wraps the real value. Its first
				// child's tag names the concrete domain used to build the value.
				if (this == AbstractFactory)
				{
					child = (XmlElement)child.FirstChild;
					if (child == null)
						return null;
					VallaraDomain domain = world.FindDomain(child.Name);
					return domain.CreateFromXmlElement(world, parent, child);
				}
				return CreateFromXmlElement(world, parent, child);
			}
			#endregion

			#region Xml processing
			public override object CreateFromXmlElement(VallaraBaseWorld world, object parent, XmlElement elt)
			{
				return _getBaseObjectFromXmlElement(world, parent, elt);
			}


			VallaraBaseObject _getBaseObjectFromXmlElement(VallaraBaseWorld world, object parent, XmlElement elt)
			{
				if (elt == null)
					return null;

				// The abstract factory cannot instantiate anything itself, so it dispatches on the
				// element name to the concrete factory. The world is used when given, and local
				// lookup otherwise. The assert prevents endless recursion back into this method.
				if (this == AbstractFactory)
				{
					VallaraBaseObject.Factory cls =
						world == null ?
							VallaraBaseObject.FindLocalFactory(elt.Name) :
							(VallaraBaseObject.Factory)world.FindDomain(elt.Name);

					VallaraCore.Assert(cls != AbstractFactory);
					return cls._getBaseObjectFromXmlElement(world, parent, elt);
				}

				VallaraBaseObject obj = (VallaraBaseObject)NewInstance();
				if (obj == null)
					throw VallaraCore.InternalError("unable to create an instance of " + Name);

				foreach (VallaraProperty prop in Properties)
				{
					// Properties computed from an expression are never read from XML.
					if (prop.ExpressionStr != null) continue;
					prop.SetXmlBuilderValue(world, elt, obj);
				}
				return obj;
			}
			#endregion

			#region Nested classes

			public class FactoryContext
			{
				#region fields

				VallaraBaseObject.Factory _model;

				#endregion

				#region constructors

				protected FactoryContext(VallaraBaseObject.Factory model)
				{
					_model = model;
				}

				#endregion

				#region properties

				public VallaraBaseObject.Factory Model
				{
					get { return _model; }
				}

				#endregion
			}

			#endregion
			#region Bizlog Events
			public delegate void NewBizlogInstanceBeforeAddDelegate(VallaraBaseObject instance);
			#endregion
		}
		#endregion

		#region Stub factory
		public class StubFactory : VallaraBaseObject.Factory
		{
			public StubFactory(string clsName)
					: base(clsName, typeof(VallaraBaseObject.StubFactory))
			{
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainManager)
			{
				throw new NotImplementedException();
			}

			// A factory read from the database schema takes the table's primary key.
			internal VallaraIndex MakePrimaryKey(VallaraProperty[] props)
			{
				return MakePrimaryKey("IdxPrimaryKey", props);
			}
		}

		#region  Anonymous Factory class
		private class AnonymousFactory : VallaraBaseObject.Factory
		{
			public AnonymousFactory(string name, Type type) : base(name, type) { }

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				throw new NotImplementedException();
			}

			public override bool IsAbstract
			{
				get { return true; }
			}
		}
		#endregion


		#endregion
		#endregion

		#region Vallara Project definition

		#region Enums
		public enum LayerEnum
		{
			Unknow = 0,
			Bizlog = 1,
			Proxy = 2,
			Memory = 3,
			Azure = 4
		}

		[Serializable]
		public enum StateEnum
		{
			Cached = 1,
			Created = 2,
			/// <summary>
			/// These values are distinct, non-zero numbers, so a default (zero) StateEnum matches
			/// none of them.
			/// </summary>
			UpToDate = 3,
			Inserted = 4,
			Updated = 5,
			Deleted = 6,
			Forgotten = 7
		}
		#endregion

		#endregion
	}
}
