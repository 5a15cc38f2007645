/*
 * Groups a list of VallaraColumnValue objects under one serializable object. Its factory declares
 * a ColumnValues property whose collection domain is built from VallaraColumnValue.FACTORY. Each
 * instance starts with an empty collection from that same factory.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
	#region class VallaraCustomData
	public class VallaraCustomData : VallaraSerializableObject
	{
		public static readonly VallaraSerializableObject.Factory FACTORY = new VallaraCustomDataFactory();
		#region class VallaraCustomDataFactory
		internal class VallaraCustomDataFactory : VallaraSerializableObject.Factory
		{
			private readonly VallaraProperty _columnDescriptorsProperty;

			public VallaraCustomDataFactory()
				: base("VallaraCustomData", typeof(VallaraCustomData))
			{
				_columnDescriptorsProperty = new VallaraProperty(this, "ColumnValues", VallaraCollection.MakeDomain(VallaraColumnValue.FACTORY));
			}
			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new VallaraCustomData(parent);
			}
		}
		#endregion

		#region fields
		private VallaraCollection _columnValues;
		#endregion

		#region constructors
		public VallaraCustomData(object parent)
			: base(FACTORY, parent)
		{
			// Created here and never replaced, since the property has no setter; callers fill this
			// collection in place.
			_columnValues = VallaraColumnValue.FACTORY.NewCollection();
		}
		#endregion

		#region public properties
		public VallaraCollection ColumnValues
		{
			get { return _columnValues; }
		}
		#endregion
	}
	#endregion
}
