using System;
using System.ComponentModel;
using System.Resources;
using System.Diagnostics;
using System.Globalization;

using Valdera.Kernel;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
	[DebuggerNonUserCode()]
    internal class VallaraExpressionsStringsBase
	{
		
		private static ResourceManager _resourceManager;
		
		private static CultureInfo _resourceCulture;
		
        protected internal VallaraExpressionsStringsBase()
        {
        }
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(_resourceManager, null))
				{
					ResourceManager temp = new ResourceManager("Valdera.Kernel.Expressions.VallaraExpressionsStringsBase", typeof(VallaraExpressionsStringsBase).Assembly);
					_resourceManager = temp;
				}
				return _resourceManager;
			}
		}
		
		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return _resourceCulture;
			}
			set
			{
				_resourceCulture = value;
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Bad indexing expression has {0} elements instead of 2..
		/// </summary>
		internal static string BadIndexingSyntax
		{
			get
			{
				return ResourceManager.GetString("BadIndexingSyntax", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to NextExpressionStatement cannot be applied to statement keyword {0}..
		/// </summary>
		internal static string BadStatementKeyword
		{
			get
			{
				return ResourceManager.GetString("BadStatementKeyword", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Bad type expression in {0}..
		/// </summary>
		internal static string BadTypeExpression
		{
			get
			{
				return ResourceManager.GetString("BadTypeExpression", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Cannot access non-final field {0} in VallaraValidateExpressionContext..
		/// </summary>
		internal static string CannotAccessNonFinalField
		{
			get
			{
				return ResourceManager.GetString("CannotAccessNonFinalField", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Cannot apply [] to {0}. Only domains that implement IList or IDictionary are indexable.
		/// </summary>
		internal static string CannotApplyIndexTo
		{
			get
			{
				return ResourceManager.GetString("CannotApplyIndexTo", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to The comment is not terminated. Expected &apos;/&apos;..
		/// </summary>
		internal static string CommentIsNotTerminated
		{
			get
			{
				return ResourceManager.GetString("CommentIsNotTerminated", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not a valid expression, or is syntactically correct and semantically wrong.
		///
		///(You can also get this error if you are trying to use certain special characters that the expression parser has reserved. Currently those characters are `~, and $.).
		/// </summary>
		internal static string CouldNotParseExpression
		{
			get
			{
				return ResourceManager.GetString("CouldNotParseExpression", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Expected closing term {0}..
		/// </summary>
		internal static string ExpectedClosingTerm
		{
			get
			{
				return ResourceManager.GetString("ExpectedClosingTerm", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Expected field or method name..
		/// </summary>
		internal static string ExpectedFieldOrMethod
		{
			get
			{
				return ResourceManager.GetString("ExpectedFieldOrMethod", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Operands {0} and {1} have incompatible types.
		/// </summary>
		internal static string IncompatibleTypes
		{
			get
			{
				return ResourceManager.GetString("IncompatibleTypes", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Foreach loop is incomplete. Expected identifier after &apos;$foreach&apos;..
		/// </summary>
		internal static string IncompleteForeachDeclaration
		{
			get
			{
				return ResourceManager.GetString("IncompleteForeachDeclaration", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Incomplete expression. Could not parse past {0}..
		/// </summary>
		internal static string IncompleteParsing
		{
			get
			{
				return ResourceManager.GetString("IncompleteParsing", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Select declaration is incomplete. Expected &apos;From&apos; after &apos;Select&apos; expression..
		/// </summary>
		internal static string IncompleteSelectDeclaration
		{
			get
			{
				return ResourceManager.GetString("IncompleteSelectDeclaration", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not a valid expression term..
		/// </summary>
		internal static string InvalidExpressionTerm
		{
			get
			{
				return ResourceManager.GetString("InvalidExpressionTerm", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Invalid operator: &apos;{0}&apos;.
		/// </summary>
		internal static string InvalidOperator
		{
			get
			{
				return ResourceManager.GetString("InvalidOperator", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Invalid property call {0}.{1}..
		/// </summary>
		internal static string InvalidPropertyCall
		{
			get
			{
				return ResourceManager.GetString("InvalidPropertyCall", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not a global method..
		/// </summary>
		internal static string IsNotAGlobalMethod
		{
			get
			{
				return ResourceManager.GetString("IsNotAGlobalMethod", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not the name of a method in {1}..
		/// </summary>
		internal static string IsNotAMethodOf
		{
			get
			{
				return ResourceManager.GetString("IsNotAMethodOf", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not the name of a property in {1}..
		/// </summary>
		internal static string IsNotAPropertyOf
		{
			get
			{
				return ResourceManager.GetString("IsNotAPropertyOf", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not the name of a static method in {1}..
		/// </summary>
		internal static string IsNotAStaticMethodOf
		{
			get
			{
				return ResourceManager.GetString("IsNotAStaticMethodOf", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not the name of a static property in {1}..
		/// </summary>
		internal static string IsNotAStaticPropertyOf
		{
			get
			{
				return ResourceManager.GetString("IsNotAStaticPropertyOf", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to &apos;{0}&apos; is not a valid Type..
		/// </summary>
		internal static string IsNotAValidType
		{
			get
			{
				return ResourceManager.GetString("IsNotAValidType", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Method call requires an instance..
		/// </summary>
		internal static string MethodCallWithoutInstance
		{
			get
			{
				return ResourceManager.GetString("MethodCallWithoutInstance", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to  at position {0} in line {1}:\n. The &apos;&apos; and \n should be ignored..
		/// </summary>
		internal static string PositionSuffix
		{
			get
			{
				return ResourceManager.GetString("PositionSuffix", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Syntax error in expression &apos;{0}&apos;.
		/// </summary>
		internal static string SyntaxErrorInExpression
		{
			get
			{
				return ResourceManager.GetString("SyntaxErrorInExpression", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Type {0} does not support the {1} builder method for scope-classes..
		/// </summary>
		internal static string TypeDoesNotSupportNewBuilderMethod
		{
			get
			{
				return ResourceManager.GetString("TypeDoesNotSupportNewBuilderMethod", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Cannot assign class {0} to an {1}..
		/// </summary>
		internal static string TypeMismatchInInterface
		{
			get
			{
				return ResourceManager.GetString("TypeMismatchInInterface", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Unexpected binary operator at {0}..
		/// </summary>
		internal static string UnexpectedBinaryOperatorAt
		{
			get
			{
				return ResourceManager.GetString("UnexpectedBinaryOperatorAt", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Unexpected end of expression after &apos;{0}&apos;.
		/// </summary>
		internal static string UnexpectedEndOfExpression
		{
			get
			{
				return ResourceManager.GetString("UnexpectedEndOfExpression", _resourceCulture);
			}
		}
		
		/// <summary>
		/// Looks up a localized string similar to Variable {0} does not exist!.
		/// </summary>
		internal static string UnknownVariable
		{
			get
			{
				return ResourceManager.GetString("UnknownVariable", _resourceCulture);
			}
		}
	}

	internal sealed class VallaraExpressionsStrings : VallaraExpressionsStringsBase {
        internal static string InvalidOperator(string invalidOperator)
        {
            return string.Format(VallaraExpressionsStringsBase.InvalidOperator, invalidOperator);
        }

        internal static string IncompatibleTypes(string typeName1, string typeName2)
        {
            return string.Format(VallaraExpressionsStringsBase.IncompatibleTypes, typeName1, typeName2);
        }

        internal static string ExpectedClosingTerm(string closingTerm)
        {
            return string.Format(VallaraExpressionsStringsBase.ExpectedClosingTerm, closingTerm);
        }

        internal static string PositionSuffix(int column, int line)
        {
            return string.Format(VallaraExpressionsStringsBase.PositionSuffix, column, line);
        }

        internal static string IsNotAValidType(string badTypeName, string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.IsNotAValidType, badTypeName, expression);
        }

        internal static string SyntaxErrorInExpression(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.SyntaxErrorInExpression, expression);
        }

        internal static string CouldNotParseExpression(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.CouldNotParseExpression, expression);
        }

        internal static string IncompleteParsing(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.IncompleteParsing, expression);
        }

        internal static string CannotApplyIndexTo(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.CannotApplyIndexTo, expression);
        }

        internal static string BadTypeExpression(string badTypeName)
        {
            return string.Format(VallaraExpressionsStringsBase.BadTypeExpression, badTypeName);
        }

        internal static string BadIndexingSyntax(int argsCount)
        {
            return string.Format(VallaraExpressionsStringsBase.BadIndexingSyntax, argsCount);
        }

        internal static string CannotAccessNonFinalField(string fieldName)
        {
            return string.Format(VallaraExpressionsStringsBase.CannotAccessNonFinalField, fieldName);
        }

        internal static string TypeMismatchInInterface(string wrongInterface, string expectedInterface)
        {
            return string.Format(VallaraExpressionsStringsBase.TypeMismatchInInterface, wrongInterface, expectedInterface);
        }

        internal static string InvalidPropertyCall(string typeName, string propertyName)
        {
            return string.Format(VallaraExpressionsStringsBase.InvalidPropertyCall, typeName, propertyName);
        }

        internal static string BadStatementKeyword(string keyword)
        {
            return string.Format(VallaraExpressionsStringsBase.BadStatementKeyword, keyword);
        }

        internal static string UnexpectedBinaryOperatorAt(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.UnexpectedBinaryOperatorAt, expression);
        }

        internal static string ExpectedFieldOrMethod(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.ExpectedFieldOrMethod, expression);
        }

        internal static string IsNotAStaticMethodOf(string methodName, string scopeName)
        {
            return string.Format(VallaraExpressionsStringsBase.IsNotAStaticMethodOf, methodName, scopeName);
        }

        internal static string IsNotAMethodOf(string methodName, string scopeName)
        {
            return string.Format(VallaraExpressionsStringsBase.IsNotAMethodOf, methodName, scopeName);
        }

        internal static string IsNotAStaticPropertyOf(string propertyName, string scopeName)
        {
            return string.Format(VallaraExpressionsStringsBase.IsNotAStaticPropertyOf, propertyName, scopeName);
        }

        internal static string IsNotAPropertyOf(string propertyName, string scopeName)
        {
            return string.Format(VallaraExpressionsStringsBase.IsNotAPropertyOf, propertyName, scopeName);
        }

        internal static string InvalidExpressionTerm(string invalidTerm)
        {
            return string.Format(VallaraExpressionsStringsBase.InvalidExpressionTerm, invalidTerm);
        }

        internal static string UnknownVariable(string variableName)
        {
            return string.Format(VallaraExpressionsStringsBase.UnknownVariable, variableName);
        }

        internal static string IsNotAGlobalMethod(string methodName)
        {
            return string.Format(VallaraExpressionsStringsBase.IsNotAGlobalMethod, methodName);
        }
        internal static string UnexpectedEndOfExpression(string expression)
        {
            return string.Format(VallaraExpressionsStringsBase.UnexpectedEndOfExpression, expression);
        }
    }
 }
