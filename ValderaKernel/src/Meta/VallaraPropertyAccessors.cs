/*
 * Abstract base for reading and writing one property's value on a business-logic instance;
 * subclasses supply both operations.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	public abstract class VallaraPropertyAccessors
	{
		public VallaraPropertyAccessors()
		{
		}

		public abstract object GetPropertyValue(VallaraBaseObject bizlogInstance,
												VallaraProperty property);

		public abstract void SetPropertyValue(	VallaraBaseObject bizlogInstance,
												VallaraProperty property,
												object val);


	}
}
