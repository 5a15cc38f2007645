/*
 * Holds one column's description (table name, field name, field type and field length) as a
 * serializable object. A single static factory registers these four names as properties with
 * string and Int16 domains and creates instances for a given parent. Every instance passes that
 * same factory to its base constructor.
 */
using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	#region class VallaraColumnDescriptor
	public class VallaraColumnDescriptor : VallaraSerializableObject
	{
		/// <summary>
		/// Built once during type initialization and passed to the base by every constructor call,
		/// so all instances share one set of property definitions.
		/// </summary>
		public static readonly VallaraSerializableObject.Factory FACTORY = new VallaraColumnDescriptorFactory();
		#region class VallaraColumnDescriptorFactory
		internal class VallaraColumnDescriptorFactory : VallaraSerializableObject.Factory
		{
			private readonly VallaraProperty _tableNameProperty;
			private readonly VallaraProperty _fieldNameProperty;
			private readonly VallaraProperty _fieldTypeProperty;
			private readonly VallaraProperty _fieldLengthProperty;

			public VallaraColumnDescriptorFactory()
				: base("VallaraColumnDescriptor", typeof(VallaraColumnDescriptor))
			{
				_tableNameProperty = new VallaraProperty(this, "TableName", VallaraString.DefaultDomain);
				_fieldNameProperty = new VallaraProperty(this, "FieldName", VallaraString.DefaultDomain);
				_fieldTypeProperty = new VallaraProperty(this, "FieldType", VallaraInteger.Int16Domain);
				_fieldLengthProperty = new VallaraProperty(this, "FieldLength", VallaraInteger.Int16Domain);
			}
			/// <summary>
			/// Returns an instance whose values start unset: null names, and zero type and length.
			/// </summary>
			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new VallaraColumnDescriptor(parent);
			}
		}
		#endregion

		#region fields
		private String _tableName;
		private String _fieldName;
		private int _fieldType;
		private int _fieldLength;
		#endregion

		#region constructors
		public VallaraColumnDescriptor(object parent)
			: base(FACTORY, parent)
		{
		}
		#endregion

		#region public properties
		public String TableName
		{
			get { return _tableName; }
			set { _tableName = value; }
		}
		public String FieldName
		{
			get { return _fieldName; }
			set { _fieldName = value; }
		}
		public int FieldType
		{
			get { return _fieldType; }
			set { _fieldType = value; }
		}
		public int FieldLength
		{
			get { return _fieldLength; }
			set { _fieldLength = value; }
		}
		#endregion
	}
	#endregion
}
