/*
 * Returns fixed product-related texts for three numeric message ids, declared as constants in the
 * nested Enum class. Any other id raises an internal error. GetString is virtual so that a
 * subclass can supply its own texts.
 */
using System;

using System.Resources;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Globalization
{
	public class VallaraProductStrings : VallaraObject, VallaraScriptable
	{
        /// <summary>
        /// Ids 1 to 3 map to fixed English texts; any other value throws through
        /// VallaraCore.InternalError.
        /// </summary>
        public virtual string GetString(int messageId)
        {
            switch (messageId)
            {
                case Enum.OpcoName:
                    return "Sage";
                case Enum.ProductName:
                    return "Your product Name";
                case Enum.GenericSiteName:
                    return "Web site";
                default:
                    throw VallaraCore.InternalError("bad id: " + messageId);
            }
        }

        #region enum
        /// <summary>
        /// Holds the message ids only; it is abstract with a protected constructor, so it cannot be
        /// created directly.
        /// </summary>
        public abstract class Enum : VallaraEnum
        {
			public const int OpcoName = 1;
			public const int ProductName = 2;
			public const int GenericSiteName = 3;

			protected Enum()
			{
			}
		}
		#endregion // enum
	}

}
