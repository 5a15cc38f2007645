/*
 * A metadata property that stores its value in one of two ways. Without an expression mode it
 * stores the value through the base property. In an expression mode it calls the declaring type's
 * string property setter and getter, found by reflection. SetInstanceValue normalises the incoming
 * value for the mode, passes strings through StringUnifier and hands the value to the setter.
 * GetInstanceValue reads it back through the getter. The accessors are looked up lazily, under a
 * lock on the property.
 */
#region Includes

using System;
using System.Reflection;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Reflection;

using Valdaza.Kernel.Core.CoreStrings;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Render;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Util;

#endregion

namespace Valdaza.Kernel.Core.CoreElements {
    public class VallaraValdazaProperty : VallaraProperty {

        /// <summary>
        /// Strings with this prefix count as expressions in NeedExpression; MaybeIgnoreValdazaProg
        /// mode strips it before that check.
        /// </summary>
        private static readonly string PROG_RESOURCE_PREFIX = "valdaza-prog:";

        private MethodInfo _setSourceMethod;
        private MethodInfo _getSourceMethod;
        /// <summary>
        /// None means plain storage through the base; any other mode routes values through the
        /// reflected accessors.
        /// </summary>
        private ValdazaExpressionModeEnum _expMode = ValdazaExpressionModeEnum.None;


        public VallaraValdazaProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain)
            : base(clas, name, columnName, domain) {
            _expMode = ValdazaExpressionModeEnum.None;
        }

        public VallaraValdazaProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, Flags flags)
            : base(clas, name, columnName, domain, flags) {
            _expMode = ValdazaExpressionModeEnum.None;
        }
        public VallaraValdazaProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, ValdazaExpressionModeEnum expMode)
            : base(clas, name, columnName, domain) {
            _expMode = expMode;
        }

        public VallaraValdazaProperty(VallaraClass clas, string name, string columnName, VallaraDomain domain, Flags flags, ValdazaExpressionModeEnum expMode)
            : base(clas, name, columnName, domain, flags) {
            _expMode = expMode;
        }

        /// <summary>
        /// Counts as initialised when both accessors were found or when the base has set up its own
        /// methods.
        /// </summary>
        public override bool IsAlreadyInit() {
            return ((_setSourceMethod != null && _getSourceMethod != null) || base.IsAlreadyInit());
        }

        /// <summary>
        /// The IsAlreadyInit check inside the lock lets concurrent first calls share one lookup.
        /// The accessors looked up are "set_" and "get_" plus Capitalize(Name), the names of
        /// compiled property accessors, with the setter taking one string. So the declaring element
        /// needs a string property with that name, and a missing accessor throws.
        /// </summary>
        protected internal override void InitMethods(VallaraClassInstance classInstance) {
            lock (this) {
                if (IsAlreadyInit())
                    return;

                if (_expMode != ValdazaExpressionModeEnum.None) {
                    // This property is like a "micro" expression
                    Type sourceType = typeof(string);
                    string propName = VallaraString.Capitalize(Name);
                    Type declaringClass = DeclaringClass.Type;

                    _setSourceMethod = VallaraReflect.LookupMethod(declaringClass, "set_" + propName, new Type[] { sourceType });
                    _getSourceMethod = VallaraReflect.LookupMethod(declaringClass, "get_" + propName, VallaraReflect.EmptyTypeArray);

                    if (_setSourceMethod == null)
                        throw new VallaraException("missing set_" + propName + "Source method");
                    if (_getSourceMethod == null)
                        throw new VallaraException("missing get_" + propName + "Source method");

                } else {
                    base.InitMethods(classInstance);
                }
            }
        }


        /// <summary>
        /// In None mode, expression-looking values are rejected, empty strings become null, and the
        /// value is stored through the base. In Must mode, a non-null value that is not an
        /// expression gets "=" prepended, so Order becomes =Order. The MaybeIgnoreValdazaProg cast
        /// expects a string or null.
        /// </summary>
        public override void SetInstanceValue(VallaraClassInstance instance, object value) {
            // In this mode a leading "valdaza-prog:" is stripped before the expression check, so the
            // value is not treated as a prog resource.
            if (_expMode == ValdazaExpressionModeEnum.MaybeIgnoreValdazaProg) {
                // Implicit valdaza-prog prefix are removed
                String sic = (string)value;
                if (sic != null && sic.StartsWith(PROG_RESOURCE_PREFIX)) {
                    value = VallaraString.SubString(sic, PROG_RESOURCE_PREFIX.Length);
                }
            }
            bool needExp = NeedExpression(value);
            if (_expMode == ValdazaExpressionModeEnum.None) {
                if (needExp)
                    throw new VallaraException("internal error, missing expression support for property : " + ClassName + " " + Name);
                if (value == null || value.Equals("")) {
                    value = null;
                }
                value = MakeUniq(value);
                base.SetInstanceValue(instance, value);
                return;
            }
            if (_expMode == ValdazaExpressionModeEnum.Must && !needExp && value != null) {
                value = "=" + value;
            }

            // Called on every set; after the first successful lookup it returns right after the
            // IsAlreadyInit check inside the lock.
            InitMethods(instance);
            value = MakeUniq(value);
            if (_setSourceMethod != null)
                VallaraReflect.EvalMethod(instance, _setSourceMethod, new object[] { value });
        }

        /// <summary>
        /// Strings starting with "=" or "valdaza-prog:" are expressions. The "=$" test is already
        /// covered by the "=" test.
        /// </summary>
        public static bool NeedExpression(object value) {
            if (value is string) {
                String s = (string)value;
                if (s.StartsWith("=")) {
                    return true;
                }
                if (s.StartsWith("=$")) {
                    return true;
                }
                if (s.StartsWith(PROG_RESOURCE_PREFIX)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only strings go through StringUnifier.MakeString; any other value, including null, is
        /// returned unchanged.
        /// </summary>
        public static object MakeUniq(object val) {
            if (val is string) {
                return Valdaza.Kernel.Tools.StringHelpers.StringUnifier.MakeString((string)val);
            } else {
                return val;
            }
        }




        /// <summary>
        /// Mirrors SetInstanceValue: None reads through the base, and other modes read through the
        /// reflected getter, giving null only if that getter is unset.
        /// </summary>
        public override object GetInstanceValue(VallaraClassInstance instance) {
            if (_expMode == ValdazaExpressionModeEnum.None) {
                return base.GetInstanceValue(instance);
            }
            InitMethods(instance);
            if (_getSourceMethod != null)
                return VallaraReflect.EvalMethod(instance, _getSourceMethod, VallaraArray.Empty);
            else
                return null;
        }
    }
}
