/*
 * Holds one field name paired with its value, both as strings, as a serializable object. The
 * static factory registers the two string properties and builds instances for a parent. Each
 * instance hands that factory to its base constructor.
 */
using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	#region class VallaraColumnValue
	public class VallaraColumnValue : VallaraSerializableObject
	{
		/// <summary>
		/// Shared by every instance, and also used by VallaraCustomData to build its ColumnValues
		/// domain and collection.
		/// </summary>
		public static readonly VallaraSerializableObject.Factory FACTORY = new VallaraColumnValueFactory();
		#region class VallaraColumnValueFactory
		internal class VallaraColumnValueFactory : VallaraSerializableObject.Factory
		{
			private readonly VallaraProperty _fieldNameProperty;
			private readonly VallaraProperty _fieldValueProperty;

			public VallaraColumnValueFactory()
				: base("VallaraColumnValue", typeof(VallaraColumnValue))
			{
				_fieldNameProperty = new VallaraProperty(this, "FieldName", VallaraString.DefaultDomain);
				_fieldValueProperty = new VallaraProperty(this, "FieldValue", VallaraString.DefaultDomain);
			}
			/// <summary>
			/// Returns an instance whose name and value stay null until set.
			/// </summary>
			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new VallaraColumnValue(parent);
			}
		}
		#endregion

		#region fields
		private String _fieldName;
		private String _fieldValue;
		#endregion

		#region constructors
		public VallaraColumnValue(object parent)
			: base(FACTORY, parent)
		{
		}
		#endregion

		#region public properties
		public String FieldName
		{
			get { return _fieldName; }
			set { _fieldName = value; }
		}
		public String FieldValue
		{
			get { return _fieldValue; }
			set { _fieldValue = value; }
		}
		#endregion
	}
	#endregion
}
