/*
 * Represents script object instances in the kernel, with a nested Factory class that orders and
 * checks their values. Factory.CompareValues settles identity and nulls itself, with null sorting
 * first, and then calls the instance CompareTo. CompareTo orders objects from different factories
 * by factory name. ConvertValue accepts only existing VallaraScriptObject instances, while SQL
 * mapping and parsing throw an internal error.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    //Represents a script object instance. Most methods not implemented
    public sealed class VallaraScriptObject : VallaraKernelObject
    {
        public VallaraScriptObject(Factory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// A null argument sorts before this object (returns 1), which agrees with
        /// Factory.CompareValues returning 1 for a null second value.
        /// </summary>
        public override int CompareTo(object val)
        {
            if (val == null)
                return 1;
            else if (val == this)
                return 0;
            else
            {
                // Any non-null argument must be a VallaraKernelObject, or the cast throws.
                var kobj = (VallaraKernelObject)val;
                var scrobjF = (Factory)GetFactory();
                var scrobjF2 = (Factory)kobj.GetFactory();
                // Factories are compared by reference, so two distinct factories with equal names
                // compare as 0; for names "A" and "B" the result is negative.
                if (scrobjF != scrobjF2)
                    return scrobjF.Name.CompareTo(scrobjF2.Name);
                else
                    throw new VallaraException("NIY");
            }
        }

        internal override object GetPropertyValue(PrinoraContext context, VallaraProperty property)
        {
            throw new VallaraException("NIY");
        }

		//Object Factory
		[Serializable]
		public sealed class Factory : VallaraClass
		{
			public Factory(VallaraBaseWorld world, String name)
				: base(world, typeof(VallaraScriptObject), name)
			{ }
			
			public override int CompareValues(object val1, object val2)
			{
				// Reference equality is checked first, so two nulls give 0 before either null
				// check runs.
				if (val1 == val2)
					return 0;
				else if (val1 == null)
					return -1;
				else if (val2 == null)
					return 1;
				else return ((VallaraScriptObject)val1).CompareTo((VallaraScriptObject)val2);
			}
			
			/// <summary>
			/// Returns the same instance unchanged; any other value, including null, throws.
			/// </summary>
			public override object ConvertValue(object val)
			{
				if (!(val is VallaraScriptObject))
					throw VallaraCore.InternalError("Cannot convert to object: " + val);
				return val;
			}
			
			public override string GetSqlTypeString(Valdera.Kernel.Sql.PrinoraSqlDialect dialect)
			{
				throw VallaraCore.InternalError("Unsupported SQL object type");
			}
			
			public override object GetSqlValue(VallaraCache cache, Valdera.Kernel.Sql.PrinoraSqlDialect dialect, Valdera.Kernel.Sql.VallaraSqlResultSet rs, int colIndex)
			{
				throw VallaraCore.InternalError("Unsupported SQL object type");
			}
			
			public override object ParseValue(string s)
			{
				throw VallaraCore.InternalError("Cannot parse as VallaraKernelObject: " + s);
			}
		}
	}
}
