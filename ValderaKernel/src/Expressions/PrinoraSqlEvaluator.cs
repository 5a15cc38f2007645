/*
 * Carries the query context and connection info used when expressions are turned into SQL, and
 * maps properties to column names. An evaluator built through Create has no alias map, so columns
 * come out bare. With an alias map, GetSqlName qualifies each column with the alias of the nearest
 * factory in the class chain.
 */
using System.Collections.Generic;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Expressions
{

	public class PrinoraSqlEvaluator
	{
		// Constructors

		public static PrinoraSqlEvaluator Create(PrinoraQueryContext queryContext)
		{
			return new PrinoraSqlEvaluator(queryContext, false);
		}

		internal PrinoraSqlEvaluator(PrinoraQueryContext queryContext, bool withAlias)
		{
			QueryContext = queryContext;
			CnxInfo = queryContext.ConnectionInfo;
			if (withAlias)
			{
				Alias = new Dictionary<VallaraBaseObject.Factory, string>();
			}
		}

		public readonly PrinoraQueryContext QueryContext;

		public readonly PrinoraSqlConnectionInfo CnxInfo;

		internal readonly Dictionary<VallaraBaseObject.Factory, string> Alias;

		// Methods

		internal string GetSqlName(VallaraProperty prop)
		{
			return GetSqlName(prop, (VallaraBaseObject.Factory)prop.DeclaringClass);
		}

		internal string GetSqlName(VallaraProperty prop, VallaraBaseObject.Factory factory)
		{
			if (Alias != null)
			{
				VallaraBaseObject.Factory ff = factory;
				// Walks from the given factory up through its parents. If alias "t" is set on a
				// base factory and the property belongs to a subclass, the result is "t.Col". When
				// no factory in the chain has an alias, the bare column name is returned.
				do
				{
					if (Alias.ContainsKey(ff))
						return Alias[ff] + "." + prop.ColumnName;
					ff = (VallaraBaseObject.Factory)ff.ParentClass;
				}
				while (ff != null);
			}

			return prop.ColumnName;
		}
	}

}
