/*
 * Describes one method of a VallaraClass by its name, return domain and argument domains, and
 * binds it lazily to a reflected MethodInfo. The constructor registers each instance with its
 * class, and overloads are chained through NextOverload, which only SetNextOverload assigns. The
 * MethodInfo is looked up on the first Verify or Invoke call and cached in _javaMethod for later
 * calls.
 */
namespace Valdera.Kernel.Meta
{
    using System;
    using System.Text;

    using System.Reflection;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Reflection;

    ///<summary><para>VallaraMethod uses reflection to access runtime methods.</para></summary>
	public sealed class VallaraMethod : VallaraMetaObject 
	{
        /// <summary>
        /// Registers with the class as the last step, so the class receives an object whose fields
        /// are already set.
        /// </summary>
        public VallaraMethod(VallaraClass clas, string name, VallaraDomain returnDomain, VallaraDomain[] argDomains)
        {
            _clas = clas;
            _name = name;
            _returnDomain = returnDomain;
            _argDomains = argDomains;
            _clas.AddMethod(this);
        }

        public VallaraClass VallaraClass
        {
            get
            {
                return _clas;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public VallaraDomain ReturnDomain
        {
            get
            {
                return _returnDomain;
            }
        }

        public VallaraDomain[] ArgDomains
        {
            get
            {
                return _argDomains;
            }
        }

        public VallaraMethod NextOverload
        {
            get
            {
                return _nextOverload;
            }
        }

        internal void SetNextOverload(VallaraMethod val)
        {
            _nextOverload = val;
        }

        /// <summary>
        /// Joins the name, the comma-separated argument signatures in parentheses, a space and the
        /// return signature; for example, name f with argument signatures A and B and return R
        /// gives "f(A,B) R".
        /// </summary>
        public string Signature
        {
            get
            {
                StringBuilder buf = new StringBuilder(_name);
                buf.Append("(");

                for (int i = 0; i < _argDomains.Length; i++)
                {
                    if (i > 0)
                        buf.Append(",");
                    buf.Append(_argDomains[i].Signature);
                }

                buf.Append(") ");
                buf.Append(_returnDomain.Signature);

                return buf.ToString();
            }
        }

        /// <summary>
        /// Returns at once when a MethodInfo is already cached; otherwise it looks up the method on
        /// the class Type by name and by the Type of each argument domain, in declared order.
        /// </summary>
        private void _initJavaMethod()
        {
            if (_javaMethod != null)
            {
                return;
            }

            var argTypes = new Type[_argDomains.Length];

            for (var i = 0 ; i < argTypes.Length ; i++)
            {
                argTypes[i] = _argDomains[i].Type;
            }

            _javaMethod = VallaraReflect.GetMethod(_clas.Type, _name, argTypes);
        }

		internal void Verify() 
		{
			_initJavaMethod();
		}

		/// <summary>
		/// Only the argument count is compared with the declared domains; the values themselves are
		/// not checked here.
		/// </summary>
		public void CheckArgs(object[] args) 
		{
            if (args.Length != _argDomains.Length)
            {
                throw new VallaraException("argument count mismatch on: " + Signature);
            }
		}

		public object Invoke(object target, object[] argVals) 
		{
			// The method is resolved here too, so Invoke works even if Verify was never called.
			_initJavaMethod();
			return VallaraReflect.EvalMethod(target, _javaMethod, argVals);
        }

        public static readonly VallaraMethod[] EmptyArray = new VallaraMethod[0];
		private VallaraClass _clas;
		private string _name;
		private VallaraDomain _returnDomain;
		private VallaraDomain[] _argDomains;
		private VallaraMethod _nextOverload;
		private MethodInfo _javaMethod;
	}
}
