/*
 * Client transaction helper that gives a reference timestamp and a server stamp for a factory, and
 * records a table's extraction state with its modification and deletion counts.
 */
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
	public interface IPrinoraClientTransactionHelper
	{
		VallaraTimestamp	ReferenceTimestamp
		{
			get;
		}
		
		VallaraTimestamp GetServerStamp(VallaraBaseObject.Factory factory);
		
		void SetTableExtractionState(VallaraSqlConnection cnx, string name, VallaraTimestamp stamp, int modCount, int delCount);
	}
}
