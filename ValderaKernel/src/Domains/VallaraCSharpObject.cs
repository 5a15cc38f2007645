/*
 * Describes values of an arbitrary CLR type as a VallaraDomain, with shared instances for object
 * and void. The nested Domain derives its display name from the type, and orders values through
 * IComparable. It boxes one-character strings through VallaraCharacter.Box. It has no SQL mapping
 * or text parsing, and those members throw an internal error.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;


namespace Valdera.Kernel.Domains
{
    public abstract class VallaraCSharpObject : VallaraStatic
    {
        protected VallaraCSharpObject()
        {
        }

        /// <summary>
        /// Both shared domains are nullable, because the one-argument constructor passes true.
        /// </summary>
        public static readonly Domain ObjectDomain = new Domain(typeof(object));
        public static readonly Domain VoidDomain = new Domain(typeof(void));


        [Serializable]
        public class Domain : VallaraDomain
        {
            private readonly string _name;

            public Domain(Type type)
                : this(type, true)
            {
            }

            /// <summary>
            /// The name is the part of the full type name after the last dot, so System.Object
            /// gives Object; a name with no dot is kept whole, since LastIndexOf returns -1 and the
            /// substring starts at 0.
            /// </summary>
            public Domain(Type type, bool isNullable)
                :
                base(2, type, null, isNullable)
            {
                string s = type.FullName;
                _name = s.Substring(s.LastIndexOf('.') + 1);
            }
            public Domain(Type type, string name)
                :
                base(2, type, name, true)
            {
                _name = name;
            }

            public override string ToString()
            {
                return Type.FullName;
            }

            public override string Name
            {
                get
                {
                    return _name;
                }
            }

            /// <summary>
            /// Identical references, including two nulls, compare equal, and a null sorts before
            /// any non-null. Otherwise both values must implement IComparable, and the first
            /// value's CompareTo decides the order.
            /// </summary>
            public override int CompareValues(object val1, object val2)
            {
                if (val1 == val2)
                    return 0;
                else if (val1 == null)
                    return -1;
                else if (val2 == null)
                    return 1;
                else
                {
                    IComparable co1 = val1 as IComparable;
                    IComparable co2 = val2 as IComparable;

                    if (co1 != null && co2 != null)
                        return co1.CompareTo(co2);
                    else
                        throw VallaraCore.InternalError("Cannot compare two Java objects");
                }
            }

            /// <summary>
            /// Values of this domain have no SQL form and cannot be read from text; these three
            /// members always throw.
            /// </summary>
            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                throw VallaraCore.InternalError("Unsupported SQL object type");
            }

            public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
            {
                throw VallaraCore.InternalError("Unsupported SQL object type");
            }

            public override object ParseValue(string s)
            {
                throw VallaraCore.InternalError("Cannot parse as Java object: " + s);
            }

            /// <summary>
            /// A string of exactly one character is passed to VallaraCharacter.Box; anything else,
            /// including null and longer strings, is returned unchanged.
            /// </summary>
            public override object ConvertValue(object val)
            {
                string str = val as string;
                if (str != null)
                {
                    if (str.Length == 1)
                        return VallaraCharacter.Box(str[0]);
                }
                return val;
            }
        }
    }
}
