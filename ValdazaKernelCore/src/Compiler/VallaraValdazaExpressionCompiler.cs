/*
 * Compiles expression strings against a ProgCompileContext and decides what bare names and calls
 * mean in it. Names and global calls are looked up through the context's chain of "this" values,
 * then the compile-context extenders taken from the context, then the base compiler's own lookups.
 * Method calls and property reads on an explicit target offer each extender the first chance and
 * fall back to the base compiler. The "this" lookups call the base MakeMethodCall and
 * MakePropertyGet directly, so extenders are not asked about members of a "this" domain. Compile
 * wraps any VallaraException with the expression text and the innermost "this" value.
 */
using System.Runtime;
using System.Collections;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Core.Compiler {
	public sealed class VallaraValdazaExpressionCompiler: Valdera.Kernel.Expressions.VallaraJavaExpressionCompiler {

		public VallaraValdazaExpressionCompiler () : base (null) {
		}

		/// <summary>
		/// Delegates to the base compiler's CompileDomain, so name resolution follows whatever
		/// rules that method applies.
		/// </summary>
		public VallaraDomain ResolveType(string name) {
			return (this.CompileDomain(name));
		}

		/// <summary>
		/// The target's domain builds the conversion, so target.Domain must be non-null and the
		/// result is shaped by the target type, not the source type.
		/// </summary>
		public VallaraExpression MakeAssignable(VallaraExpression target, VallaraExpression source) {
			return target.Domain.MakeAssignableExpression(source);
		}

		/// <summary>
		/// Any compile failure is rethrown with the expression, cut by VallaraString.GlobalSample to
		/// 120, and the current "this" value, so the failing page object can be found from the
		/// message.
		/// </summary>
		public Valdera.Kernel.Expressions.VallaraExpression Compile(ProgCompileContext compileContext,string expression) {
			// Stays null when there is no context or no "this" info, and the message then ends
			// with "(thisKey=)".
			object thisKey = null;
			try {
				return (this.ParseExpression(compileContext,expression,null));
			} catch (VallaraException e) {
				if (compileContext != null && compileContext.ThisInfoAcc != null) {
					thisKey = compileContext.ThisInfoAcc.Value;
				}
				// The caught exception is kept as the inner exception, so the original cause and
				// its stack remain reachable under the added context.
				throw new VallaraException (e,EngineLocalizedStringsBase.ERR_COMPILING_EXPRESSION + ": " + VallaraString.GlobalSample(expression,120)+" (thisKey="+thisKey+")");
			}
		}

		/// <summary>
		/// Lookup order matters: each VallaraDomain in the "this" chain, innermost first, then
		/// extenders in enumeration order, then global methods. The first non-null result wins, so
		/// an inner "this" method hides a global one of the same name.
		/// </summary>
		override public Valdera.Kernel.Expressions.VallaraExpression MakeGlobalMethodCall (Valdera.Kernel.Expressions.VallaraCompilationContext compileContext, string methodName, VallaraExpression[] args) {
			ProgCompileContext ctx = (ProgCompileContext) compileContext;
			ProgCompileContext.ThisInfo thisInfo = null;
			if (ctx != null) {
				thisInfo = ctx.ThisInfoAcc;
			}
			// Walks outward through Parent links from the innermost "this"; values that are not a
			// VallaraDomain are skipped rather than ending the search.
			for (ProgCompileContext.ThisInfo curThis=thisInfo;curThis!=null;curThis=curThis.Parent) {
				object thisObj = curThis.Value;
				if (thisObj is VallaraDomain) {
					VallaraThisExpression vallaraThis = new VallaraThisExpression ((VallaraDomain) thisObj);
					// Calls the base version, not this class's override, so extenders are not
					// consulted for methods found on a "this" domain.
					VallaraExpression methodCall = base.MakeMethodCall(compileContext,vallaraThis,methodName,args);
					if (methodCall != null) {
						return methodCall;
					}
				}
			}
			// Unlike the "this" walk above, this step reads the extenders without a null check on
			// the context.
			ProgCompileContext valdazaCompileContext = (ProgCompileContext)compileContext;
			System.Collections.IEnumerator enumerator = valdazaCompileContext.CompileContextExtendersEnumerator;
			while (enumerator.MoveNext()) {
				ICompileContextExtender ext = (ICompileContextExtender)enumerator.Current;
				VallaraExpression resolve = ext.MakeGlobalMethodCall(compileContext, methodName, args);
				if (resolve != null) {
					return resolve;
				}
			}
			// Null from TryMakeGlobalMethodCall means no global method of that name matched, which
			// falls through to the error below.
			VallaraExpression mc = this.TryMakeGlobalMethodCall(compileContext,methodName,args);
			if (mc != null) {
				return mc;
			}
			throw new VallaraException (VallaraString.Format(EngineLocalizedStringsBase.ERR_NO_GLOBAL_METHOD_CALL,methodName));
		}

		/// <summary>
		/// Order is: names known to the context, then an IResolve "this" object, then properties of
		/// each VallaraDomain in the "this" chain, then plain variables, then the name with its first
		/// letter's case flipped. Only the innermost "this" is asked through IResolve.
		/// </summary>
		override public Valdera.Kernel.Expressions.VallaraExpression MakeVariableGet (Valdera.Kernel.Expressions.VallaraCompilationContext compileContext, string variableName) {
			ProgCompileContext ctx = (ProgCompileContext) compileContext;
			ProgCompileContext.ThisInfo thisInfo = null;
			if (ctx != null) {
				thisInfo = ctx.ThisInfoAcc;
			}
			// Only a VallaraExpression result is used; any other kind of resolution, or null,
			// falls through to the next lookup.
			object resolution = this.ResolveName (compileContext,variableName);
			if (resolution is VallaraExpression) {
				return (VallaraExpression) resolution;
			}
			if(thisInfo!=null && thisInfo.Value is IResolve){
				VallaraExpression objectResolution =((IResolve)thisInfo.Value).ResolveName(variableName);
				if(objectResolution!=null)return objectResolution;
			}
			object thisObj = null;
			for (ProgCompileContext.ThisInfo curThis=thisInfo;curThis!=null;curThis=curThis.Parent) {
				thisObj = curThis.Value;
				if (thisObj is VallaraDomain) {
					VallaraThisExpression vallaraThis = new VallaraThisExpression ((VallaraDomain) thisObj);
					// Uses the base MakePropertyGet, so extenders are bypassed here just as in the
					// global method lookup.
					VallaraExpression mc = base.MakePropertyGet (compileContext,vallaraThis,variableName); 
					if (mc != null) {
						return mc;
					}
				}
			}
			VallaraExpression variableGet = this.TryMakeVariableGet(compileContext,variableName,false);
			if (variableGet != null) {
				return variableGet;
			}
			// The flipped name is retried only through ResolveName; "this" properties and plain
			// variables are not searched again. For example, "userName" is retried as "UserName".
			if (char.IsLetter(variableName[0])) {
				// Try with the decapitalized or capitalized version for the variable name to allow 
				// shortcuts
				string fixVariableName = 
				(char.IsLower(variableName[0]) ? VallaraString.Capitalize(variableName) : VallaraString.Decapitalize(variableName));
				object fixResolution = this.ResolveName (compileContext,fixVariableName);
				if (fixResolution is VallaraExpression) {
					return (VallaraExpression) fixResolution;
				}
			}
			// The error reports the innermost "this" value, not the one where the search ended.
			thisObj = null;
			if (thisInfo != null) {
				thisObj = thisInfo.Value;
			}
			throw new VallaraException (VallaraString.Format(EngineLocalizedStringsBase.ERR_NO_VARIABLE_IN_CONTEXT,variableName,thisObj));
		}

		/// <summary>
		/// Each extender is asked in enumeration order and the first non-null expression wins; with
		/// no context or no enumerator the base compiler handles the call directly.
		/// </summary>
		override public Valdera.Kernel.Expressions.VallaraExpression MakeMethodCall (Valdera.Kernel.Expressions.VallaraCompilationContext compileContext, Valdera.Kernel.Expressions.VallaraExpression target, string name, VallaraExpression[] args) {
			ProgCompileContext valdazaCompileContext = (ProgCompileContext)compileContext;
			if (valdazaCompileContext != null) {
				System.Collections.IEnumerator enumerator=valdazaCompileContext.CompileContextExtendersEnumerator;
				if (enumerator != null) {while (enumerator.MoveNext()) {
						ICompileContextExtender ext = (ICompileContextExtender)enumerator.Current;
						VallaraExpression resolve = ext.MakeMethodCall(compileContext, target, name, args);
						if (resolve != null) {
							return resolve;
						}
					}
				}
			}
			return base.MakeMethodCall(compileContext, target, name, args);
		}

		/// <summary>
		/// Same first-non-null order as MakeMethodCall, applied to property reads on an explicit
		/// target.
		/// </summary>
		override public Valdera.Kernel.Expressions.VallaraExpression MakePropertyGet (Valdera.Kernel.Expressions.VallaraCompilationContext compileContext, Valdera.Kernel.Expressions.VallaraExpression target, string name) {
			ProgCompileContext valdazaCompileContext = (ProgCompileContext)compileContext;
			if (valdazaCompileContext != null) {
				System.Collections.IEnumerator enumerator=valdazaCompileContext.CompileContextExtendersEnumerator;
				if (enumerator != null) {while (enumerator.MoveNext()) {
						ICompileContextExtender ext = (ICompileContextExtender)enumerator.Current;
						VallaraExpression resolve = ext.MakePropertyGet(compileContext, target, name);
						if (resolve != null) {
							return resolve;
						}
					}
				}
			}
			return base.MakePropertyGet(compileContext, target, name);
		}

		/// <summary>
		/// Sub-context codes, numbered 0 through 4.
		/// </summary>
		public static int SUB_CONTEXT_NORMAL = 0;
		public static int SUB_CONTEXT_THIS = 1;
		public static int SUB_CONTEXT_SUPER = 2;
		public static int SUB_CONTEXT_FQ = 3;
		public static int SUB_CONTEXT_JAVA = 4;

		/// <summary>
		/// Maps the runtime type of a value to its VallaraDomain; a null value yields null rather
		/// than a domain.
		/// </summary>
		public VallaraDomain GetObjectType(object obj) {
			if (obj != null) {
				return VallaraDomain.ForType(obj.GetType());
			} else {
				return null;
			}
		}

	}

}
