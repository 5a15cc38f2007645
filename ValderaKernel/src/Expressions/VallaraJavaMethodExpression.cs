/*
 * Wraps a reflected method call on an optional target expression, such as a .NET string method, as
 * an expression node. GetValue evaluates the target, then each argument, and invokes the method
 * through VallaraReflect.EvalMethod; a null target means a static call. Once MakeStatement has
 * run, the node returns the statement void marker instead of the method result. ToSql translates
 * only methods declared on System.String (Substring, StartsWith, Contains) into dialect string
 * functions and throws for anything else.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Expressions
{
	public sealed class VallaraJavaMethodExpression:VallaraExpression
	{
		#region Fields
		private readonly VallaraExpression _target;
		private readonly VallaraExpression[] _args;
		private readonly VallaraDomain _domain;
		private readonly MethodInfo _method;
		/// <summary>
		/// Set only by MakeStatement and never cleared; it changes what GetValue returns for this
		/// same instance.
		/// </summary>
		private bool _isStatement;
		#endregion

		#region Constructors
		public VallaraJavaMethodExpression(VallaraExpression target,MethodInfo method,VallaraExpression[] args,VallaraDomain domain)
		{
			 _target=target;
			 _method=method;
			 _args=args;
			 _domain=domain;
		}
		#endregion

		#region Accessors
		public VallaraExpression[] Args 
		{ 
			get { return _args; } 
		}
		public VallaraExpression Target 
		{ 
			get { return _target; } 
		}
		public MethodInfo Method 
		{ 
			get { return _method; } 
		}
		#endregion

		#region SubExpressions
		/// <summary>
		/// Gets the subExpressions
		/// </summary>
		internal override IEnumerable<VallaraExpression> GetSubExpressions()
		{	
			// Arguments are yielded before the target, and a null target is skipped, so a static
			// call yields only its arguments.
			foreach(VallaraExpression subexpr in Args)
			{
				yield return subexpr;
			}
			if(Target!=null)
			{
				yield return Target;
			}
		}
		#endregion	
		#region Domain
		public override VallaraDomain Domain 
		{
			get 
			{
				return _domain;
			}
		}

		public override VallaraDomain ThisDomain 
		{
			get 
			{ 
				// A static call has no target and so no "this" domain; it reports null rather than
				// the declaring type.
				return _target==null ? null
					: _target.ThisDomain;
			}
		}
		#endregion
		#region GetValue
		protected internal override object GetValue(PrinoraContext context,object thisObj)
		{
			object subject= _target==null ? null
					: _target.GetValue(context,thisObj);
			// A target that exists but evaluates to null short-circuits to null without evaluating
			// arguments or invoking the method; a static call (no target) goes on with a null
			// subject.
			if(subject==null && _target!=null)
				return null;
			// Arguments are re-evaluated left to right on every call, against the same context and
			// thisObj as the target.
			object[] args=new object[_args.Length];
			for(int i=0;i<_args.Length;i++)
				args[i]=_args[i].GetValue(context,thisObj);

			object val= VallaraReflect.EvalMethod(subject, _method, args);
			// Statement form discards the method result, even a non-void one, and returns the
			// shared void marker.
			return _isStatement ? VallaraStatement.VoidValue : val;
		}
		#endregion

		#region Format
		public override string Format(bool exact)
		{
			// With a target the prefix is the target's own formatting; without one it is the
			// declaring type's full name, so a static call reads like "System.String.Concat"
			// followed by the arguments between "(" and ")" separated by ",".
			return (_target==null ? _method.DeclaringType.FullName
					: _target.Format(exact))
				+"."+ _method.Name +FormatArray(_args,exact,"(",",",")");
		}
		#endregion

		#region MakeStatement
		public override VallaraExpression MakeStatement()
		{
			// Mutates this node in place and returns it, so every holder of the reference sees the
			// statement form.
			_isStatement=true;
			return this;
		}
		#endregion

		#region PropagateOperation
		public override bool PropagateOperation(VallaraOperation operation,
												VallaraOperationParameter parameter)
		{//if null returns true
			// The target is visited before the arguments, and && stops there: if the operation
			// fails on the target, no argument is visited.
			return operation.ApplyTo(_target,parameter)
				&& ArrayPropagate(_args, operation, parameter);
		}
		#endregion

		#region ToSql
		/// <summary>
		/// With a null test it compares the prefix of the target against the literal: sqlFunc
		/// "SUBSTR", target "NAME", literal SQL text of 5 characters gives "SUBSTR(NAME, 1, 5) = "
		/// plus the formatted literal. Otherwise it emits sqlFunc(target, formattedLiteral)
		/// followed by the test text.
		/// </summary>
		private string _sqlFuncCall(PrinoraSqlEvaluator sqlEvaluator,string sqlFunc,string test)
		{	
			string str = _target.ToSql(sqlEvaluator);
			string strLiteral = _args[0].ToSql(sqlEvaluator);
			bool caseSensitive= _args.Length>=2 
				&& VallaraBoolean.Unbox(_args[1].ConstantValue);
			// A constant true second argument makes both sides uppercase: the column via SQL
			// UPPER, the literal text via ToUpper before it is formatted.
			if(caseSensitive)
			{
				str="UPPER("+str+")";
				strLiteral=strLiteral.ToUpper();
			}
			if(test==null)
			{
				string strFunc=sqlFunc+"("+str+", 1, "
					+strLiteral.Length+")";
				return strFunc + " = "
					+VallaraString.DefaultDomain.FormatSqlValue(sqlEvaluator.CnxInfo.Dialect,strLiteral);
			}
			else
			{
				string cparam=VallaraString.DefaultDomain.FormatSqlValue(sqlEvaluator.CnxInfo.Dialect,strLiteral);
				return sqlFunc+"("+str+", "+cparam+")"+test;
			}
		}

		/// <summary>
		/// Joins the already-rendered arguments with bare commas and appends the test verbatim:
		/// "SUBSTR", ["NAME","3","2"], test " = 'ab'" gives "SUBSTR(NAME,3,2) = 'ab'".
		/// </summary>
		private string _sqlFuncCall(PrinoraSqlEvaluator sqlEvaluator,string sqlFunc,string[] args,string test)
		{
			StringBuilder b=new StringBuilder();
			b.Append(sqlFunc);
			b.Append('(');
			for(int i=0; i<args.Length; i++)
			{
				if(i>0)b.Append(',');
				b.Append(args[i]);
			}
			b.Append(')');
			if(test!=null)
			{
				b.Append(test);
			}
			return b.ToString();
		}

		private string _sqlStringExpression(PrinoraSqlEvaluator sqlEvaluator)
		{
			string methodName=_method.Name;
			if(methodName.Equals("Substring"))
			{
				string[] sqlArgs=new string[3];
				sqlArgs[0]=_target.ToSql(sqlEvaluator);
				// Shifts the 0-based .NET start index to a 1-based SQL position, e.g. Substring(2)
				// becomes position 3. The argument's SQL text must parse as an integer, so a
				// non-constant start makes Convert throw.
				int start=Convert.ToInt32(_args[0].ToSql(sqlEvaluator))+1;
				sqlArgs[1]=start.ToString();
				// With one argument the length is taken as the length function applied to the
				// target string's SQL.
				if (_args.Length==1)
					sqlArgs[2]=sqlEvaluator.CnxInfo.Dialect.GetStringFunction(PrinoraSqlDialect.StringFunctionEnum.Length)+"("+sqlArgs[0]+")";
				else
					sqlArgs[2]=_args[1].ToSql(sqlEvaluator);
				return _sqlFuncCall(sqlEvaluator,sqlEvaluator.CnxInfo.Dialect.GetStringFunction(PrinoraSqlDialect.StringFunctionEnum.Substring),sqlArgs,null);
			}
			if(methodName.Equals("StartsWith"))
			{
				string[] sqlArgs=new string[3];
				sqlArgs[0]=_target.ToSql(sqlEvaluator);
				sqlArgs[1]="1";
				// A property argument has its length computed in SQL; any other argument must be a
				// constant whose value is a string, and its .NET length is written as a number.
				if (_args[0] is VallaraPropertyExpression)					
					sqlArgs[2]=sqlEvaluator.CnxInfo.Dialect.GetStringFunction(PrinoraSqlDialect.StringFunctionEnum.Length)+"("+_args[0].ToSql(sqlEvaluator)+")";
				else
					sqlArgs[2]=((string)_args[0].ConstantValue).Length.ToString();
					
				// Substring(target, 1, len(arg)) compared with the argument: for
				// NAME.StartsWith("ab") this is the dialect substring of NAME from 1 for 2
				// characters, " = " the argument's SQL.
				return _sqlFuncCall(sqlEvaluator,sqlEvaluator.CnxInfo.Dialect.GetStringFunction(PrinoraSqlDialect.StringFunctionEnum.Substring),sqlArgs," = "+_args[0].ToSql(sqlEvaluator));
			}
			if(methodName.Equals("Contains"))
			{
				string[] sqlArgs=new string[2];
				// The searched-for argument goes first and the target second; a position above
				// zero means the argument was found in the target.
				sqlArgs[0]=_args[0].ToSql(sqlEvaluator);
				sqlArgs[1]=_target.ToSql(sqlEvaluator);
				return _sqlFuncCall(sqlEvaluator,
					sqlEvaluator.CnxInfo.Dialect.GetStringFunction(PrinoraSqlDialect.StringFunctionEnum.CharIndex),sqlArgs," > 0");
			}
			throw new VallaraException("String method cannot be translated to SQL: "+methodName);
		}

		public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
		{//suppose target & args not null
			PrinoraQueryContext context=sqlEvaluator.QueryContext;
			PrinoraSqlDialect dialect=sqlEvaluator.CnxInfo.Dialect;

			// Only methods declared on System.String are translated; any other declaring type
			// throws, with this node's formatting in the message.
			if(_method.DeclaringType==typeof(string))
				return _sqlStringExpression(sqlEvaluator);
			throw new VallaraException("cannot convert to SQL: "+this);
		}
		#endregion
	}
}
