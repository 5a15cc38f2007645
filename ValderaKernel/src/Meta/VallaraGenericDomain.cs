using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// VallaraGenericDomain is a root domain class for domains for which valdera can generate
	/// collections.
	/// </summary>
	public abstract class VallaraGenericDomain<T> : VallaraDomain {
		/// <summary>
		/// Construct a generic domain. Need the typeCode and type of the domain instances.
		/// </summary>
		/// <param name="typeCode">A byte identifying the type family of this domain</param>
		/// <param name="type">The type of domain instances</param>
		/// <param name="key">Registration key under which this domain is stored</param>
		/// <param name="isNullable">Whether this domain has a sql counterpart capable of havig NULL</param>
		protected internal VallaraGenericDomain(byte typeCode, Type type, string key, bool isNullable)
			: base(typeCode, type, key, isNullable)
		{
		}

		/// <summary>
		/// Collections of this domain are typed lists whose element type is T.
		/// </summary>
		public override VallaraCollection NewCollection(object[] contents, 
													VallaraExpression[] sortExpressions, int sortBits, 
													object[] restrictingValues, bool readOnly) {
			return new VallaraList<T>(this, contents, sortExpressions, sortBits, 
										restrictingValues, readOnly);
		}

		public VallaraList<T> NewCollection() {
			// Unsorted list: empty sort expressions and zero sort bits.
			return (VallaraList<T>) VallaraCollection.ForDomain(this, VallaraExpression.EmptyArray, 0);
		}
	}

}
