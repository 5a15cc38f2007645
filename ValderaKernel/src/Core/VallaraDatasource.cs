/*
 * Enumerable data source that can also give an iterator over one page of a given length, return a
 * data source sorted by a string, report its count and element domain, and match a string value
 * against an expression.
 */
using System.Collections;

using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
	public interface VallaraDatasource : IEnumerable
	{
		IEnumerator		GetPageIterator(int page, int length, int lastPageLength);
		VallaraDatasource	SortedBy(string str);
		int				Count
		{
			get;
		}
		VallaraDomain		ElementDomain
		{
			get;
		}
		int				MatchObject(VallaraExpression exp, VallaraEvaluationContext evalContext, string val, bool ignoreCase);
	}
}
