/*
 * Hook for rewriting each copied value in place before insertion.
 */
using Valdera.Kernel.Meta;

namespace Tools.DbReplication {
	public interface IDbRepValueTransformationHandler {
		void TransformValue(VallaraBaseObject.Factory factory, VallaraProperty property, ref object val);
	}
}
