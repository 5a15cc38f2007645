using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Sage.Shared.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;

namespace Valdera.Kernel.Expressions {
/** 
 * Compiler for VallaraExpressions.
 * <p>This class is abstract. Subclasses of this class deal
 * with a given context of execution, in which the expressions
 * will be compiled and evaluated at runtime. For example, a compiler
 * for Microsoft xForms might accept variable names that refer
 * to input field values, etc.</p>
 * <p>The subclasses must implement the {@link VallaraExpressionCompiler#MakeVariableGet
 * makeVariableGet} and {@link VallaraExpressionCompiler#MakeMethodCall makeMethodCall}
 * functions, which allow the expression compiler to create terms in the expression
 * by resolving variable names and method calls.</p>
 * <p>The expression compiler IS itself a global namespace. It has a set of imported packages,
 * that may be changed using the {@link VallaraExpressionCompiler#AddImportedPackage AddImportedPackage}
 * method. </p>
 */
	public abstract class VallaraExpressionCompiler : VallaraObject {
		/** the packages that will be looked up when resolving a global method call 
		 * in a expression. */
		readonly VallaraArrayList _importedPackages;
/** Build a new compiler */
		/// <summary>
		/// Creates a new expression compiler.
		/// </summary>
		protected internal VallaraExpressionCompiler() {
			// The list must exist before any lookup, because every name that is not a known domain
			// is resolved against these packages.
			_importedPackages = new VallaraArrayList();
			// The built-in domain names are seeded first, so "int", "date" and the like never
			// reach reflection lookup.
			_initDomains();

			// Every compiler starts with these two packages imported. Subclasses can add more and
			// then call EndImportedPackage.
			AddImportedPackage("Valdera.Kernel.Core");
			AddImportedPackage("Valdera.Kernel.DateTime");
		}

		/// <summary>
		/// Reading each core domain once forces its static setup to run before any compiler
		/// instance copies these domains into its table.
		/// </summary>
		static VallaraExpressionCompiler() {
			// touch the core domains so that they are initialized before any compiler is built
			VallaraDomain domain = VallaraBoolean.DefaultDomain;
			domain = VallaraInteger.ByteDomain;
			domain = VallaraInteger.SByteDomain;
			domain = VallaraInteger.Int16Domain;
			domain = VallaraInteger.Int32Domain;
			domain = VallaraInteger.Int64Domain;
			domain = VallaraReal.SingleDomain;
			domain = VallaraDouble.DefaultDomain;
			domain = VallaraDecimal.DefaultDomain;
			domain = VallaraCharacter.DefaultDomain;
			domain = VallaraString.DefaultDomain;
			domain = VallaraCSharpObject.ObjectDomain;
			domain = VallaraCSharpObject.VoidDomain;
		}

/** Register a compiletime error */
		/// <summary>
		/// Registers a compilation error in the compile context.
		/// </summary>
		/// <param name="compileContext"></param>
		/// <param name="message"></param>
		protected internal static void AddError(VallaraCompilationContext compileContext, string message) {
			AddError(compileContext, null, message);
		}
/** Register a compiletime error with position */
		protected internal static void AddError(VallaraCompilationContext compileContext, string message, VallaraParsePosition position) {
			AddError(compileContext, null, message, position);
		}
/** Register a compiletime error with an exception and position 
 * @param compileContext the current compilation context
 * @param ex an exception that occurred in creating this compiletime error
 */
		protected internal static void AddError(VallaraCompilationContext compileContext, Exception ex, string message) {
			// With no context there is nowhere to collect errors, so the error is thrown at once
			// without a position.
			if (compileContext == null) throw new VallaraException(ex, message);
			AddError(compileContext, ex, message, compileContext == null ? null : compileContext.LastValidPosition);
		}
		/// <summary>
		/// Without a context, or outside lenient mode, the error is thrown with its column and line
		/// appended. In lenient mode it is only recorded and parsing goes on, so callers must check
		/// for VallaraInvalidExpression instead of relying on an exception.
		/// </summary>
		protected internal static void AddError(VallaraCompilationContext compileContext, Exception ex, string message, VallaraParsePosition position) {
			// BB1 ignores errors thrown by parsing of our synthetic queries. The parsing is expected to fail
			// in "lenient" mode
			if (compileContext == null || !compileContext.IsLenientMode) {
				if (position != null)
					message += VallaraExpressionsStrings.PositionSuffix(position.Column, position.Line);
				throw new VallaraException(ex, message);
			} else {
				compileContext.AddError(ex, message, position);
			}
		}

/** Add a package that can be used to look up class names from
 * within this compiler.
 * @param packageName a package name, such as "Valdera.Kernel.DateTime"
 */
		public void AddImportedPackage(string pkg) {
			_importedPackages.Add(pkg);
		}
/** Mark the end of imported packages. This is an
 * optimization */
		public virtual void EndImportedPackage() {
			// Freezes the package list; it is meant to be called once all AddImportedPackage calls
			// are done.
			_importedPackages.SetReadOnly();
		}

		public virtual Type LookupType(string name) {
			return VallaraReflect.LookupType(_importedPackages, name);
		}
/** Return an VallaraDomain for a given type. This can be used by a compiler to 
 * change domain settings, subtype an VallaraDomain, or perform other related 
 * operations. By default, <code>VallaraDomain.ForType()</code> is called. */
		protected internal virtual VallaraDomain GetDomainForType(System.Type type) {
			return VallaraDomain.ForType(type);
		}


/** Initialize the domain names recognized by the compiler. Called
 * by the constructor. */
		void _initDomains() {
			_domains["boolean"] = VallaraBoolean.DefaultDomain;
			_domains["byte"] = VallaraInteger.ByteDomain;
			_domains["sbyte"] = VallaraInteger.SByteDomain;
			_domains["short"] = VallaraInteger.Int16Domain;
			_domains["int"] = VallaraInteger.Int32Domain;
			_domains["integer"] = VallaraInteger.Int32Domain;
			_domains["long"] = VallaraInteger.Int64Domain;
			_domains["float"] = VallaraReal.SingleDomain;
			_domains["double"] = VallaraDouble.DefaultDomain;
			_domains["decimal"] = VallaraDecimal.DefaultDomain;
			_domains["string"] = VallaraString.DefaultDomain;
			_domains["character"] = VallaraCharacter.DefaultDomain;
			_domains["date"] = VallaraDate.DefaultDomain;
			_domains["timestamp"] = VallaraTimestamp.DefaultDomain;
			_domains["void"] = VallaraCSharpObject.VoidDomain;
			_domains["object"] = VallaraCSharpObject.ObjectDomain;
			_domains["guid"] = VallaraGuid.DefaultDomain;
		}



		/// <summary>
		/// A type is scriptable if it implements VallaraScriptable, or if it is one of the few
		/// framework types listed here.
		/// </summary>
		static bool _isScriptable(Type type) {
			if (typeof(VallaraScriptable).IsAssignableFrom(type)) return true;
			if (type == typeof(System.String)) return true;

			if (type == typeof(System.Int32) ||
				type == typeof(System.Text.StringBuilder) ||
				type == typeof(System.Math))
				return true;

			return false;
		}

		/// <summary>
		/// Shortens a script for error messages: newlines, tabs and carriage returns become spaces,
		/// the text is trimmed, and anything past 50 characters is cut. A 120-character script
		/// shows as its first 50 characters plus "...".
		/// </summary>
		static string _formatScriptForErrors(string str) {
			string result;

			result = str.Replace("\n", " ");
			result = result.Replace("\t", " ");
			result = result.Replace("\r", " ").Trim();
			if (result.Length > 50) {
				result = result.Substring(0, 50) + "...";
			}
			return result;
		}

		/// <summary>
		/// Falls back to the imported packages. A null result means the name is not a type at all.
		/// </summary>
		VallaraDomain _lookupDomain(string name) {
			Type type = LookupType(name);
			if (type != null) {
				return VallaraDomain.ForType(type);
			}
			return null;
		}

		readonly VallaraHashtable _domains = new VallaraHashtable();

		protected internal VallaraDomain LookupDomain(string name) {
			object value;
			// A failed lookup is cached as NullPlaceholder, so an unknown name costs only one
			// reflection search. The lock keeps the check and the store together when several
			// threads compile at once.
			lock (_domains.SyncRoot) {
				value = _domains[name];
				if (value == VallaraObject.NullPlaceholder) return null;
				else if (value == null) {
					// look up the domain, cache the result, whatever it is, to avoid repeated attempts
					// to look it up if it fails ...
					value = _lookupDomain(name);
					_domains[name] = value != null ? value : VallaraObject.NullPlaceholder;
				}
				return (VallaraDomain) value;
			}
		}

		/** 
		 * Return an VallaraType corresponding to a given domain name. 
		 * @param name A string identifying an VallaraType. 
		 * @return An VallaraType instance, or null if the domain can't be found. 
		 */
		public VallaraDomain CompileDomain(string name) {
			// LookupDomain takes the same lock again; Monitor locks are reentrant, so nesting them
			// here does not deadlock.
			lock (_domains.SyncRoot) {
				VallaraDomain domain = LookupDomain(name);
				if (domain == null) {
					// With a null context, _parseDomain throws on an unknown name rather than
					// returning an invalid domain.
					domain = _parseDomain(null, name, null);
					_domains[name] = domain;
				}

				// if the type is a C# type, see if we can get a better one
				// than just the sheer basic one.
				if (domain is VallaraCSharpObject.Domain) {
					try {
						// Compiles "Name .DefaultDomain" as a static property get on the type. If
						// the type exposes an enum domain, that richer domain replaces the plain
						// C# object domain in the cache. Any failure keeps the basic domain.
						VallaraDomain defaultDomain = _parseDomain(null, name + " .DefaultDomain", null);
						if (defaultDomain is VallaraEnum.Domain) {
							domain = defaultDomain;
							_domains[name] = domain;
						}
					} catch (Exception) {
						// Ignore
					}
				}

				return domain;
			}
		}

//----------------------------------------------------------------------
// PARSING OF SCRIPTS
//----------------------------------------------------------------------

/**
 * Parse arguments of a method call or indexing. 
 **/
		VallaraExpression[] _parseArgs(VallaraCompilationContext compileContext, string s, string closing, VallaraParsePosition pos) {
			// An immediately closing token yields the shared empty array, for calls such as "f()".
			if (VallaraString.ParseOptional(s, closing, pos))
				return VallaraExpression.EmptyArray;

			VallaraArrayList args = new VallaraArrayList();
			VallaraExpression arg;

			for (; ; ) {
				// Query supports some funky extended syntax, such as 
				// select(*)
				if (this is VallaraClassExpressionCompiler && VallaraString.ParseOptional(s, "*", pos)) {
					args.Add(null);
				} else {
					// Arguments are parsed at Logical precedence, so any operator ranked below it
					// ends the argument instead of being folded into it.
					arg = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
					args.Add(arg);
				}
				if (VallaraString.ParseOptional(s, closing, pos)) {
					break;
				}
				// Anything other than "," or the closing token stops the list and reports the
				// expected closer.
				if (!VallaraString.ParseOptional(s, ",", pos)) {
					AddError(compileContext, VallaraExpressionsStrings.ExpectedClosingTerm(closing), pos);
					break;
				}
			}
			VallaraExpression[] result = new VallaraExpression[args.Count];
			args.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Returns a methodName(argDomain1, argDomain2...) string.
		/// </summary>
		/// <param name="methodName"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		protected internal static string _getMethodLabel(string methodName, VallaraExpression[] args) {
			string label = methodName + "(";
			for (int i = 0; i < args.Length; i++) {
				if (i > 0) label += ", ";
				label += args[i].Domain;
			}
			label += ")";
			return label;
		}
/** Build an error message for a bad method call */
		static string _badMethodMessage(VallaraExpression expression, string name, VallaraExpression[] args) {
			string label = _getMethodLabel(name, args);
			VallaraTypeExpression texpr = expression as VallaraTypeExpression;
			if (texpr != null)
				return VallaraExpressionsStrings.IsNotAStaticMethodOf(label, texpr.TypeConstant.ToString());
			return VallaraExpressionsStrings.IsNotAMethodOf(label, expression.Domain.ToString());
		}
/** Build an error message for a bad property get */
		static string _badPropertyMessage(VallaraExpression expression, string propertyName) {
			VallaraTypeExpression texpr = expression as VallaraTypeExpression;
			if (texpr != null)
				return VallaraExpressionsStrings.IsNotAStaticPropertyOf(propertyName, texpr.TypeConstant.ToString());
			string domainString = "unknow";
			if (expression.Domain != null) domainString = expression.Domain.ToString();
			return VallaraExpressionsStrings.IsNotAPropertyOf(propertyName, domainString);
		}

//----------------------------------------------------------------------
// PARSING EXPRESSION TERMS
//----------------------------------------------------------------------
		VallaraExpression _parseTerm(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {

			// Parse a term, which can be any of:
			// -- An expression in parentheses
			// -- A boolean constant: "true", "false"
			// -- A string constant: "foo"
			// -- A method call: a.foo(b, c, d)
			// -- A property get: a.foo
			// -- An array index: a[b]

			if (compileContext != null)
				compileContext.LastValidPosition = pos;

			// Spaces are skipped before the position is checked, so input that is blank from here
			// on counts as an unexpected end.
			VallaraString.ParseSpaces(s, pos);
			int start = pos.Index, len = s.Length;
			if (start >= len) {
				AddError(compileContext, VallaraExpressionsStrings.UnexpectedEndOfExpression(_formatScriptForErrors(s)));
				return new VallaraInvalidExpression();
			}

			if (compileContext != null)
				compileContext.LastValidPosition = pos;

			// The position is copied here because pos advances while the term is parsed, and
			// errors should point at where the term began.
			VallaraParsePosition errorPosition = new VallaraParsePosition(pos);
			char c = s[start];

			// Common intermediate results
			VallaraExpression result = null;
			Guid guid;
			string varName;
			VallaraExpression[] args;

			// could be (expression)
			if (c == '(') {
				pos.Index = start + 1;
				result = _parseExpression(compileContext, s, pos);
				VallaraString.ParseMandatory(s, ")", pos);
			} else if (c == '{') {
				result = _parseStatementBlock(compileContext, s, pos);
			} else if (c == '[') {
				pos.Index = start + 1;
				// A bracketed term at the start is a Guid literal, as in "[...guid...]". This is
				// different from the postfix "[" indexing handled below.
				guid = VallaraGuid.Parse(s, pos);
				VallaraString.ParseMandatory(s, "]", pos);
				result = new VallaraConstantExpression(VallaraGuid.DefaultDomain, guid);
			}
			// could be a structured if statement:
			// @if(...){...}@else{...}
			// or an inline if expression:
			// @if ... @then ... @else ...
			else if (c == '@') {
				result = _parseKeywordStatement(compileContext, s, pos);
			}
			// it begins with a letter, should be a variable or a constant.
			else if (Char.IsLetter(c) || c == '_') {
				varName = VallaraString.ParseWord(s, pos);
				if (VallaraString.ParseOptional(s, "(", pos)) {
					// global method call
					args = _parseArgs(compileContext, s, ")", pos);
					// One invalid argument invalidates the whole call. Its error has already been
					// reported, so none is added here.
					for (int i = 0; i < args.Length; i++)
						if (args[i] is VallaraInvalidExpression)
							return new VallaraInvalidExpression();

					try {
						// A subclass may throw while resolving the call. The exception becomes a
						// positioned compile error instead of escaping.
						result = MakeGlobalMethodCall(compileContext, varName, args);
					} catch (Exception ex) {
						AddError(compileContext, ex, Valdera.Kernel.Core.VallaraException.GetMessage(ex), errorPosition);
						return new VallaraInvalidExpression();
					}

					if (result == null || result is VallaraInvalidExpression) {
						AddError(compileContext, VallaraExpressionsStrings.IsNotAGlobalMethod(_getMethodLabel(varName, args)), errorPosition);
						return new VallaraInvalidExpression();
					}
				}
				// Maybe "true" or "false"
				else {
					// true, false and null are matched case-sensitively, and only when not
					// followed by "(".
					if (varName.Equals("true")) result = new VallaraConstantExpression(VallaraBoolean.DefaultDomain, VallaraBoolean.True);
					else if (varName.Equals("false")) result = new VallaraConstantExpression(VallaraBoolean.DefaultDomain, VallaraBoolean.False);
					else if (varName.Equals("null")) result = new VallaraConstantExpression(VallaraDomain.ForType(typeof(object)), null);
					else {
						// Names that are neither local variables nor domains are reported as
						// unknown. Parsing continues with an invalid term, so later postfix parts
						// are still consumed.
						result = MakeVariableGet(compileContext, varName);
						if (result == null || result is VallaraInvalidExpression) {
							AddError(compileContext, VallaraExpressionsStrings.UnknownVariable(varName));
							result = new VallaraInvalidExpression();
						}
					}
				}
				//Otherwise maybe a constant
			} else if (Char.IsDigit(c) || c == '-' || c == '+') {
				// A leading sign is accepted as part of the literal. k scans the integer digits
				// that follow.
				int k = start + 1;
				while (k < s.Length && Char.IsDigit(s[k])) k++;

				// Literal kinds by suffix: "42" is an int and "42L" a long. "12.5" with nothing
				// after it, or followed by any other character such as ")", is a decimal. "12.5d"
				// and "1.5e3" are doubles, and "12.5f" is a float.
				if (k < s.Length && s[k] == '.') {
					k++;
					while (k < s.Length && Char.IsDigit(s[k])) k++;

					// if the next character is e, E, d, or D, this is a double
					bool doubleTypeIndicator = false;
					bool floatTypeIndicator = false;
					
					bool isDecimal;
					if (k < s.Length) {
						if (s[k] != 'e' && s[k] != 'E') {
							doubleTypeIndicator = (s[k] == 'd' || s[k] == 'D');
							if (!doubleTypeIndicator) {
								floatTypeIndicator = (s[k] == 'f' || s[k] == 'F');
								isDecimal = !floatTypeIndicator;
							} else isDecimal = false;
						} else isDecimal = false;
					} else isDecimal = true;

					// Exponent and d/f forms are re-read by VallaraDouble.Parse from the literal's
					// start. A d or f suffix is then stepped over by hand; an exponent is consumed
					// by the parser itself.
					if (!isDecimal) {
						// Parse as double even if 'f' suffix is specified.
						double doubleValue = VallaraDouble.Parse(s, pos);
						//double e|d|f
						if (doubleTypeIndicator || floatTypeIndicator) pos.Index = pos.Index + 1;
						if (floatTypeIndicator)
							result = new VallaraConstantExpression(VallaraReal.SingleDomain, VallaraSingle.Box((float) doubleValue));
						else
							result = new VallaraConstantExpression(VallaraDouble.DefaultDomain, VallaraDouble.Box(doubleValue));
					} else {
						// The decimal is built from the exact scanned text, so "0.1" keeps its
						// decimal value with no double rounding. pos jumps straight to the end of
						// the scan.
						decimal decimalValue = VallaraDecimal.ParseCanonical(s.Substring(start, (k) - (start)));
						pos.Index = k;
						result = new VallaraConstantExpression(VallaraDecimal.DefaultDomain, decimalValue);
					}
				} else if (k < s.Length && s[k] == 'L') {
					long longValue = VallaraInteger.ParseLong(s, pos);
					// ParseLong stops before the 'L', so one character is skipped here.
					pos.Index = pos.Index + 1; // jump the 'L' suffix
					result = new VallaraConstantExpression(VallaraInteger.Int64Domain, VallaraInteger.BoxLong(longValue));
				} else {
					int intValue = VallaraInteger.Parse(s, pos);
					result = new VallaraConstantExpression(VallaraInteger.Int32Domain, VallaraInteger.Box(intValue));
				}
				// Oterwise a double-quoted string constant. [obsolete]
			} else if (c == '"') {
				// Double quotes still work but are logged as obsolete. Single-quoted SQL-style
				// strings are the current form.
				VallaraLog.Warning("OBSOLETE_SYNTAX", "obsolete string quoting in parseTerm: " + s);
				string value = VallaraString.ParseQuotedString(s, pos);
				result = new VallaraConstantExpression(VallaraString.DefaultDomain, value);
				// Or a single-quoted string constant.
			} else if (c == '\'') {
				string sqlValue = VallaraString.ParseSqlQuoted(s, pos);
				result = new VallaraConstantExpression(VallaraString.DefaultDomain, sqlValue);
			} else {
				AddError(compileContext, VallaraExpressionsStrings.InvalidExpressionTerm(s.Substring(start)), errorPosition);
				return new VallaraInvalidExpression();
			}

			// Parse method call c.f(x) or field get c.f
			for (; ; ) {
				if (VallaraString.ParseOptional(s, ".", pos)) {
					errorPosition = new VallaraParsePosition(pos);
					c = s[pos.Index];
					if (Char.IsLetter(c) || c == '_') {
						varName = VallaraString.ParseWord(s, pos);
						if (VallaraString.ParseOptional(s, "(", pos)) {
							// method call
							if (varName.Equals("Where", StringComparison.CurrentCultureIgnoreCase) && this is VallaraClassExpressionCompiler) {
								if (result.Domain is VallaraCollection.Domain) {
									VallaraBaseObject.Factory elementDomain = (VallaraBaseObject.Factory) ((VallaraCollection.Domain) result.Domain).ElementDomain;
									VallaraClassExpressionCompiler compiler = new VallaraClassExpressionCompiler(elementDomain);
									args = compiler._parseArgs(compileContext, s, ")", pos);
									if (args.Length != 1 || args[0].Domain != VallaraBoolean.DefaultDomain)
										return new VallaraInvalidExpression();
									result = new PrinoraWhereExpression(result, args[0]);
								}
							} else {
								// Arguments are parsed even when the target is already invalid, so
								// the position still moves past the closing parenthesis.
								args = _parseArgs(compileContext, s, ")", pos);
								if (!(result is VallaraInvalidExpression)) {
									VallaraExpression resultTemp = MakeMethodCall(compileContext, result, varName, args);
									if (resultTemp == null || resultTemp is VallaraInvalidExpression) {
										AddError(compileContext, _badMethodMessage(result, varName, args), errorPosition);
										result = new VallaraInvalidExpression();
									} else {
										result = resultTemp;
									}
								}
							}
						} else {
							// field get
							if (!(result is VallaraInvalidExpression)) {
								// A failed property get returns at once. A failed method call, by
								// contrast, keeps the loop going with an invalid result.
								VallaraExpression resultTemp = MakePropertyGet(compileContext, result, varName);
								if (resultTemp == null || resultTemp is VallaraInvalidExpression) {
									AddError(compileContext, _badPropertyMessage(result, varName), errorPosition);
									return new VallaraInvalidExpression();
								} else {
									result = resultTemp;
								}
							}
						}
					} else {
						AddError(compileContext, VallaraExpressionsStrings.ExpectedFieldOrMethod(_formatScriptForErrors(s.Substring(pos.Index))));
						return new VallaraInvalidExpression();
					}
				} else if (VallaraString.ParseOptional(s, "[", pos)) {
					args = _parseArgs(compileContext, s, "]", pos);
					// Indexing either reads a map, or builds a map type from two type expressions;
					// see _makeIndexed.
					result = _makeIndexed(compileContext, result, args);
				} else {
					break;
				}
			}

			return result;
		}


/**
 * Parse an expression
 * @param str the string being parsed
 * @param prec operator precedence (all operators of greater precedence will be recognized)
 * @param pos The current parsing index in the <code>script</code> parameter, after whitespace.
 */
		VallaraExpression _parseExpression(VallaraCompilationContext compileContext, string str, VallaraOperator.PrecedenceEnum prec, VallaraParsePosition pos) {
			VallaraParsePosition point = new VallaraParsePosition(pos);
			VallaraOperator op = VallaraOperator.Parse(str, point);

			// Is the target a prefix operator or a term?
			VallaraExpression result;
			if (op != null) {
				int arity = op.Arity;
				int opCode = op.Code;
				// Codes 10 and 9 are always parsed as prefix operators here, whatever arity they
				// declare.
				if (opCode == 10 || opCode == 9) arity = 1;

				// A binary operator cannot start an expression, as in "* a".
				if (arity > 1) {
					AddError(compileContext, VallaraExpressionsStrings.UnexpectedBinaryOperatorAt(_formatScriptForErrors(str.Substring(pos.Index))));
					return new VallaraInvalidExpression();
				}

				pos.Index = point.Index;
				if (arity == 1) {
					// The operand is parsed one level above the operator's own precedence, so a
					// looser binary operator that follows is left to the caller.
					VallaraExpression arg = _parseExpression(compileContext, str, op.Precedence + 1, pos);
					if (arg is VallaraInvalidExpression) {
						result = arg;
					} else {
						result = new VallaraUnaryExpression(op, arg);
					}
				} else {
					// An operator with arity zero stands as a term by itself.
					result = op.MakeExpression();
				}
			} else {
				result = _parseTerm(compileContext, str, pos);
			}

			// Is the next operator a postfix operator or infix?
			point = new VallaraParsePosition(pos);
			op = VallaraOperator.Parse(str, point);
			// The next operator is only consumed if it ranks at or above prec and takes two
			// operands. Otherwise it is left for an outer call.
			if (op == null || op.Precedence < prec || op.Arity < 2) {
				return result;
			}
			pos.Index = point.Index;
			VallaraExpression right;
			for (; ; ) {
				// Parsing the right side one level higher and then looping makes operators of
				// equal rank group to the left: "a - b - c" becomes (a - b) - c.
				right = _parseExpression(compileContext, str, op.Precedence + 1, pos);
				// If either side is invalid, nothing is built but the loop keeps consuming, so the
				// whole expression is skipped and only one error is reported.
				if (!(result is VallaraInvalidExpression) && !(right is VallaraInvalidExpression)) {
					try {
						// Code 14 builds an assignment instead of a binary expression.
						if (op.Code == 14)
							result = new VallaraAssignStatement(result, right);
						else
							result = new VallaraBinaryExpression(op, result, right);
					} catch (Exception ex) {
						AddError(compileContext, ex, Valdera.Kernel.Core.VallaraException.GetMessage(ex));
						return new VallaraInvalidExpression();
					}
				}
				point = new VallaraParsePosition(pos);
				op = VallaraOperator.Parse(str, point);
				if (op == null || op.Precedence < prec) {
					break;
				}
				pos.Index = point.Index;
			}
			return result;
		}

		VallaraExpression _parseExpression(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			// Assign is the loosest level, so a full expression here may contain an assignment.
			return _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Assign, pos);
		}

		static void _parseComment(VallaraCompilationContext compileContext, string script, VallaraParsePosition pos) {
			// Search upto "*/"
			int commentEnd = script.IndexOf("*/", pos.Index + 2);
			if (commentEnd < 0) {
				AddError(compileContext, VallaraExpressionsStringsBase.CommentIsNotTerminated, pos);
			} else {
				commentEnd += 2;

				// Count the number of newlines in the comment, to keep the line position up to date
				int newlineIndex = pos.Index;
				// Every newline inside the comment starts a new line in pos, so errors reported
				// after a multi-line comment still show the right line number.
				while (true) {
					newlineIndex = script.IndexOf('\n', newlineIndex);
					if (newlineIndex == -1 || newlineIndex > commentEnd) {
						break;
					}
					pos.Index = newlineIndex;
					pos.StartNewLine();

					newlineIndex++;
				}

				pos.Index = commentEnd;

				// Skip spaces
				VallaraString.ParseSpaces(script, pos);
				if (compileContext != null)
					compileContext.LastValidPosition = pos;
			}
		}
		VallaraExpression _parseStatementBlock(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			// Each block gets its own scope, popped in finally even when a statement throws.
			// Variables declared inside are gone after the "}". A context is required here.
			compileContext.PushScope(false);
			try {
				VallaraString.ParseMandatory(s, "{", pos);
				VallaraArrayList stmts = new VallaraArrayList();
				VallaraExpression stmt;
				// Statements are read until "}". Comments between them are skipped and add no
				// statement.
				while (!VallaraString.ParseOptional(s, "}", pos)) {
					// Skip comments
					if (VallaraString.ParseOptional(s, "/*", pos)) {
						_parseComment(compileContext, s, pos);
					} else {
						stmt = _parseStatement(compileContext, s, pos);
						stmts.Add(stmt);
					}
				}
				VallaraExpression[] stmtArray = new VallaraExpression[stmts.Count];
				stmts.CopyTo(stmtArray);
				return new VallaraStatementBlock(stmtArray);
			} finally {
				compileContext.PopScope();
			}
		}

		VallaraExpression _parseIfStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			VallaraExpression condition = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
			VallaraExpression statement = _parseStatementBlock(compileContext, s, pos);
			VallaraExpression elseStmt = null;
			// "@elsif" recurses, so a chain of elsif branches nests as an if inside the else
			// branch.
			if (VallaraString.ParseOptional(s, "@elsif", pos)) {
				elseStmt = _parseIfStatement(compileContext, s, pos);
			} else if (VallaraString.ParseOptional(s, "@else", pos)) {
				elseStmt = _parseStatementBlock(compileContext, s, pos);
			}

			// The condition is checked only after both branches are parsed, so the position ends
			// after the whole statement even when the condition is invalid.
			if (condition is VallaraInvalidExpression) return condition;

			return new VallaraIfStatement(condition, statement, elseStmt);
		}

		VallaraStatement _parseReturnStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			// "@return;" with no value returns nothing. With a value, the result is typed by the
			// return domain of the enclosing scope.
			if (VallaraString.ParseOptional(s, ";", pos))
				return new VallaraReturnStatement();

			VallaraExpression expr = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
			VallaraString.ParseMandatory(s, ";", pos);
			VallaraDomain domain = compileContext.Scope.ReturnDomain;
			return new VallaraReturnStatement(domain, expr);
		}

		VallaraStatement _parseVariableDeclaration(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			string varName = VallaraString.ParseWord(s, pos);
			VallaraExpression initExpr;
			VallaraDomain domain;
			// "@variable x := expr" takes its domain from the initializer. "@variable x : type"
			// starts at that domain's default value. The trailing ";" is optional.
			if (VallaraString.ParseOptional(s, ":=", pos)) {
				initExpr = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
				domain = initExpr.Domain;
			} else {
				VallaraString.ParseMandatory(s, ":", pos);
				domain = _parseDomain(compileContext, s, pos);
				initExpr = new VallaraConstantExpression(domain, domain.ConvertValue(domain.DefaultValue));
			}
			// The variable is added only after its initializer is parsed, so the initializer
			// cannot refer to the variable itself.
			VallaraVariableExpression varExpr = compileContext.Scope.AddLocalVariable(varName, domain);
			VallaraAssignStatement assignStmt = new VallaraAssignStatement(varExpr, initExpr);
			VallaraString.ParseOptional(s, ";", pos);
			return assignStmt;
		}

		VallaraExpression _parseForeachStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			// This scope holds only the loop variable, so the variable is gone once the loop ends.
			compileContext.PushScope(false);
			try {
				string iteratorName = VallaraString.ParseWord(s, pos);
				VallaraString.ParseMandatory(s, ":", pos);
				VallaraDomain domain = _parseDomain(compileContext, s, pos);
				VallaraVariableExpression iterator = compileContext.Scope.AddLocalVariable(iteratorName, domain);

				VallaraExpression collection;
				VallaraExpression statement;
				// "@foreach x : T @in coll {...}" walks a collection. "@foreach i : T @from a @to
				// b {...}" walks an index range.
				if (VallaraString.ParseOptional(s, "@in", pos)) {
					collection = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
					statement = _parseStatementBlock(compileContext, s, pos);
					return new VallaraForeachStatement(iterator, collection, statement);
				} else if (VallaraString.ParseOptional(s, "@from", pos)) {
					VallaraExpression from = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
					VallaraString.ParseMandatory(s, "@to", pos);
					VallaraExpression until = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
					statement = _parseStatementBlock(compileContext, s, pos);
					return new VallaraIndexedForeachStatement(iterator, from, until, statement);
				} else {
					AddError(compileContext, VallaraExpressionsStringsBase.IncompleteForeachDeclaration);
					return new VallaraInvalidExpression();
				}
			} finally {
				compileContext.PopScope();
			}
		}

		VallaraExpression _parseSelectStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			VallaraExpression operand = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
			VallaraArrayList matches = new VallaraArrayList();
			VallaraArrayList stmts = new VallaraArrayList();
			VallaraExpression obj, stmt;

			while (VallaraString.ParseOptional(s, "@case", pos)) {
				obj = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
				stmt = _parseStatementBlock(compileContext, s, pos);
				matches.Add(obj);
				stmts.Add(stmt);
			}

			VallaraExpression defaultStmt = null;
			if (VallaraString.ParseOptional(s, "@default", pos)) {
				defaultStmt = _parseStatementBlock(compileContext, s, pos);
			}

			// A select needs at least one "@case" or a "@default". Matches and blocks are kept in
			// two parallel lists, one entry each per case.
			if (matches.Count == 0 && defaultStmt == null) {
				AddError(compileContext, VallaraExpressionsStringsBase.IncompleteSelectDeclaration);
				return new VallaraInvalidExpression();
			}

			VallaraExpression[] matchArray = new VallaraExpression[matches.Count];
			matches.CopyTo(matchArray);
			VallaraExpression[] stmtArray = new VallaraExpression[stmts.Count];
			stmts.CopyTo(stmtArray);
			return new VallaraSelectStatement(operand, matchArray, stmtArray, defaultStmt);
		}

		VallaraStatement _parseThrowStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			VallaraExpression expr = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Logical, pos);
			VallaraString.ParseMandatory(s, ";", pos);
			return new VallaraThrowStatement(expr);
		}

		VallaraExpression _parseKeywordStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			pos.Index = pos.Index + 1; // skip the at-sign
			string name = VallaraString.ParseWord(s, pos);

			if (name.Equals("if")) {
				return _parseIfStatement(compileContext, s, pos);
			} else if (name.Equals("return")) {
				return _parseReturnStatement(compileContext, s, pos);
			} else if (name.Equals("variable")) {
				return _parseVariableDeclaration(compileContext, s, pos);
			} else if (name.Equals("foreach")) {
				return _parseForeachStatement(compileContext, s, pos);
			} else if (name.Equals("select")) {
				return _parseSelectStatement(compileContext, s, pos);
			} else if (name.Equals("throw")) {
				return _parseThrowStatement(compileContext, s, pos);
			}
			AddError(compileContext, VallaraExpressionsStrings.BadStatementKeyword(name));
			return new VallaraInvalidExpression();
		}

		VallaraExpression _parseStatement(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			// A statement starting with "@" is a keyword statement. Any other statement is an
			// expression that must end with ";".
			if (s[pos.Index] == '@') {
				return _parseKeywordStatement(compileContext, s, pos);
			}
			VallaraExpression expr = _parseExpression(compileContext, s, VallaraOperator.PrecedenceEnum.Assign, pos);
			VallaraString.ParseMandatory(s, ";", pos);

			return expr.MakeStatement();
		}

//----------------------------------------------------------------------

		/// <summary>
		/// Make a variable get; look for a variable or domain named <paramref name="name"/>.
		/// </summary>
		/// <param name="compileContext"></param>
		/// <param name="name"></param>
		/// <returns>A VallaraExpression, or <code>null</code> if the name is not recognized.</returns>
		public virtual VallaraExpression MakeVariableGet(VallaraCompilationContext compileContext, string name) {
			// try to find a declared variable in the current scope
			VallaraExpression expr;
			// Local variables hide domain names of the same spelling. A bare domain name becomes a
			// type expression, so that static members can be reached through it.
			if (compileContext != null) {
				expr = compileContext.Scope.LookupLocalVariable(name);
				if (expr != null) return expr;
			}

			// or a domain name, and return an VallaraTypeExpression from it
			VallaraDomain domain = LookupDomain(name);
			if (domain != null) {
				return new VallaraTypeExpression(domain);
			}

			return null;
		}

		public virtual VallaraExpression MakeGlobalMethodCall(VallaraCompilationContext compileContext, string methodName, VallaraExpression[] args) {
			// Do a conversion when a function of the same name of an 
			// VallaraDomain was called
			if (args.Length == 1) {
				VallaraDomain domain = LookupDomain(methodName);
				if (domain != null) {
					return new VallaraConversionExpression(domain, args[0]);
				}
			}
			return null;
		}

		public virtual VallaraExpression MakeMethodCall(VallaraCompilationContext compileContext, VallaraExpression target, string methodName, VallaraExpression[] args) {
			if (target == null) {
				AddError(compileContext, VallaraExpressionsStringsBase.MethodCallWithoutInstance);
				return new VallaraInvalidExpression();
			}
			if (target.Domain == null) return null;

			// Collect the argument types
			Type[] argTypes = new Type[args.Length];
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == null)
					return null;
				if (args[i] is VallaraInvalidExpression)
					return new VallaraInvalidExpression();
				// A null literal argument is given no type, so the method lookup is not tied to
				// one parameter type.
				argTypes[i] = args[i].IsNullConstant ? null : args[i].Domain.Type;
			}

			VallaraDomain typeConstant = target.TypeConstant;
		
			// special case for newInstance and newBuilder methods
			if (typeConstant != null) {
				// java interop hacks for [k=v].NewInstance()
				Type type = typeConstant.Type;
				// "T.NewInstance(args)" on a type expression calls the constructor that matches
				// the argument types.
				if (methodName.Equals("newInstance") || methodName.Equals("NewInstance")) {
					ConstructorInfo ctor = VallaraReflect.GetConstructor(type, argTypes);
					return new VallaraJavaConstructorExpression(ctor, args, typeConstant);
				} else if (methodName.Equals("newBuilder") || methodName.Equals("NewBuilder")) {
					// lookup the method on the implementation type
					MethodInfo newBuilder = VallaraReflect.GetMethod(typeConstant.GetType(), methodName, argTypes);
					if (newBuilder == null) {
						AddError(compileContext, VallaraExpressionsStringsBase.TypeDoesNotSupportNewBuilderMethod);
						return new VallaraInvalidExpression();
					}
					VallaraMap.Domain dom = typeConstant as VallaraMap.Domain;
					if (dom != null)
						typeConstant = dom.BuilderDomain();
					return new VallaraJavaMethodExpression(target, newBuilder, args, typeConstant);
				} else {
					// static method call
					MethodInfo staticMethodInfo = null;
					try {
						// In lenient mode a failed static lookup is only recorded, and the search
						// goes on with instance methods on the type expression.
						staticMethodInfo = VallaraReflect.LookupStaticMethod(type, methodName, argTypes);
					} catch (Valdera.Kernel.Core.VallaraException ex) {
						AddError(compileContext, ex, ex.Message);
					}
					if (staticMethodInfo != null) {
						VallaraDomain staticDomain = VallaraDomain.ForType(staticMethodInfo.ReturnType);
						return new VallaraJavaMethodExpression(null, staticMethodInfo, args, staticDomain);
					}

					// instance method on the type expression itself
					MethodInfo instanceMethodInfo = VallaraReflect.LookupMethod(target.Domain.Type, methodName, argTypes);
					if (instanceMethodInfo == null)
						return null;
					VallaraDomain instanceDomain = VallaraDomain.ForType(instanceMethodInfo.ReturnType);
					return new VallaraJavaMethodExpression(target, instanceMethodInfo, args, instanceDomain);
				}
			}

			MethodInfo methodInfo = VallaraReflect.LookupMethod(target.Domain.Type, methodName, argTypes);
			if (methodInfo == null) 
				return null;

			// Calls written as getter methods, such as "getName()" or "get_Name()" with no
			// arguments, are rejected; scripts must use property syntax ("x.Name").
			if (methodName.StartsWith("get") && argTypes.Length == 0 
				&& methodName.Length > 3 
				&& ((methodName[3] == '_') || char.IsUpper(methodName[3]))) {
				AddError(compileContext, VallaraExpressionsStrings.InvalidPropertyCall(target.Domain.Type.FullName, methodName));
				return new VallaraInvalidExpression();
			}


			// check here for "like this", which means the return type is the target type (.NET ignores inherit on a
			// parameter; Mono throws when asked to inherit on an override's return, e.g. Enum.ToString())
			VallaraDomain domain = (methodInfo.ReturnTypeCustomAttributes.GetCustomAttributes(typeof(LikeThisAttribute), false).Length > 0)
												? target.Domain
												: GetDomainForType(methodInfo.ReturnType);

			return new VallaraJavaMethodExpression(target, methodInfo, args, domain);
		}


		/// <summary>
		/// Returns a getter expression on a given target.
		/// </summary>
		/// <param name="compileContext"></param>
		/// <param name="target">Target of the get operation</param>
		/// <param name="fieldName">Field name</param>
		public virtual VallaraExpression MakePropertyGet(VallaraCompilationContext compileContext, VallaraExpression target, string fieldName) {
			// Just skip property gets when domain is unspecified
			if (target.Domain == null) return null;

			VallaraDomain domain = target.Domain;
			Type type = domain.Type;

			// Support VallaraClass associations of the form
			//
			//		Class Az {
			//			Property : int = 10 ; }
			//
			//		Class x {
			//		Property : b ;
			//		method foo(Az b) { return Property(b); }
			//		}
			// that is, x.foo(b) should invoke b.GetProperty()
			if (domain is VallaraInterface || domain is VallaraSerializableObject.Factory || domain is VallaraBaseObject.Factory) {
				// The class is frozen first because its properties are set up lazily. The property
				// expression is then composed onto the target, but only if a getter exists whose
				// type is assignable to or from the declared property type.
				VallaraClass vallaraClass = (VallaraClass) domain;
				// force lazy initialization of VallaraClass properties
				vallaraClass.Freeze();
				VallaraProperty property = vallaraClass.GetPropertyByName(fieldName);
				if (property != null) {
					VallaraDomain propDomain = property.Domain;
					// Validate that the get method's return type is compatible
					MethodInfo getMethodInfo = VallaraReflect.LookupMethod(type, "get_" + fieldName, VallaraReflect.EmptyTypeArray);
					if (getMethodInfo != null) {
						if (!propDomain.Type.IsAssignableFrom(getMethodInfo.ReturnType) && !getMethodInfo.ReturnType.IsAssignableFrom(propDomain.Type)) {
							AddError(compileContext, VallaraExpressionsStrings.TypeMismatchInInterface(propDomain.Type.FullName, getMethodInfo.ReturnType.FullName));
							return new VallaraInvalidExpression();
						}
						return new VallaraCompositionExpression(target, property.Expression);
					}
				}
			}

			// Handle enums
			VallaraCSharpEnum.Domain enumDom = domain as VallaraCSharpEnum.Domain;
			// On an enum domain, every member name is resolved as an enum constant.
			if (enumDom != null)
				return new VallaraCSharpEnumExpression(target, fieldName, enumDom);

			// Lookup the field
			string upperCaseName = VallaraString.Capitalize(fieldName);
			// Field lookup uses the capitalized name, so "amount" finds the field "Amount".
			FieldInfo field = VallaraReflect.LookupField(type, upperCaseName);
			if (field != null) {
				VallaraDomain fieldDomain = VallaraDomain.ForType(field.FieldType);
				return new VallaraJavaFieldExpression(target, fieldName, field, fieldDomain);
			}

			// Try to call a Get method instead
			if (fieldName.Equals("Result", StringComparison.InvariantCultureIgnoreCase)) return target; // hack for getting "Result" from io-query

			string methodName = "get_" + upperCaseName;
			MethodInfo methodInfo = VallaraReflect.LookupMethod(type, methodName, VallaraReflect.EmptyTypeArray);
			if (methodInfo != null) {
				// if the target is a collection *and* the property is a name
				//	getter, we need to return the collection element domain, not the collection domain!
				// This is done so querying makes life easier for us and scripts.
				VallaraDomain fieldDomain = VallaraDomain.ForType(methodInfo.ReturnType);
				// On a collection, UniqueElement and FirstElement are typed as the element domain
				// instead of the getter's declared return type.
				if (target.Domain is VallaraCollection.Domain && (upperCaseName.Equals("UniqueElement") || upperCaseName.Equals("FirstElement"))) {
					fieldDomain = ((VallaraCollection.Domain) target.Domain).ElementDomain;
				}

				return new VallaraJavaFieldExpression(target, fieldName, methodInfo, fieldDomain);
			}

			VallaraDomain targetType = target.TypeConstant;
			if (targetType != null) {
				// Static attribute
				Type realType = targetType.Type;
				field = VallaraReflect.LookupStaticField(realType, fieldName);
				if (field != null) {
					// Static readonly and const fields are read once at compile time and folded
					// into a constant. Mutable static fields are refused, because a folded value
					// could go stale.
					if (field.IsInitOnly || field.IsLiteral) {
						VallaraDomain fieldDomain = VallaraDomain.ForType(field.FieldType);
						object staticValue = VallaraReflect.EvalField(null, field);
						return new VallaraConstantExpression(fieldDomain, staticValue);
					} else {
						AddError(compileContext, VallaraExpressionsStrings.CannotAccessNonFinalField(fieldName));
						return new VallaraInvalidExpression();
					}
				}

				// Static method
				methodName = "get_" + upperCaseName;
				methodInfo = VallaraReflect.LookupStaticMethod(realType, methodName, VallaraReflect.EmptyTypeArray);
				if (methodInfo != null) {
					VallaraDomain methodDomain = VallaraDomain.ForType(methodInfo.ReturnType);
					return new VallaraJavaMethodExpression(null, methodInfo, VallaraExpression.EmptyArray, methodDomain);
				} else {
					// VallaraMap builder
					VallaraMap.Domain mapDomain = targetType as VallaraMap.Domain;
					// "MapType.Builder" turns into the map's builder domain. On other types,
					// ".Builder" returns the type expression unchanged, unless a nested type of
					// that name exists.
					if (mapDomain != null && fieldName.Equals("Builder")) {
						mapDomain = mapDomain.BuilderDomain();
						return new VallaraTypeExpression(mapDomain);
					}

					// Static types
					Type innerType = VallaraReflect.LookupInnerType(realType, fieldName);
					if (innerType != null) {
						return new VallaraTypeExpression(VallaraDomain.ForType(innerType));
					}

					if (fieldName.Equals("Builder"))
						return target;
				}
				if (target is VallaraTypeExpression) {
					VallaraBaseObject.Factory factory = targetType as VallaraBaseObject.Factory;
					if (factory != null) {
						// On a type expression for an object factory, a property name becomes a
						// table alias expression for query use. A property that the factory does
						// not know throws instead of returning null.
						PropertyInfo propInfo = VallaraReflect.LookupProperty(realType, fieldName);
						if (propInfo != null) {
							VallaraProperty prop = factory.GetPropertyByName(fieldName);
							if (prop == null) throw new VallaraException("Unknown property " + factory.Name + "." + fieldName);
							return new PrinoraSqlTableAliasExpression(factory, prop);
						}
					}
				}
			}

			return null;
		}

/** Parse indexed expression. In the case of collections, this
 * returns the element at the given index. */
		static VallaraExpression _makeIndexed(VallaraCompilationContext compileContext, VallaraExpression expression, VallaraExpression[] args) {
			// Exactly one index is required.
			if (args.Length != 1) {
				AddError(compileContext, VallaraExpressionsStrings.BadIndexingSyntax(args.Length));
				return new VallaraInvalidExpression();
			}
			// Explicit map fn
			VallaraExpression index = args[0];
			VallaraDomain targetDom = expression.Domain;
			// A map value indexed by a key becomes a map lookup. A type indexed by a type, as in
			// "int[string]", becomes the type of maps from the index type to the target type.
			if (targetDom is VallaraMap.Domain) {
				return new VallaraMapExpression(expression, index);
			}
			VallaraDomain targetType = expression.TypeConstant;
			if (targetType != null) {
				VallaraDomain indexType = index.TypeConstant;
				if (indexType == null) {
					AddError(compileContext, VallaraExpressionsStrings.BadTypeExpression(index.ToString()));
					return new VallaraInvalidExpression();
				}
				VallaraDomain mapDomain = VallaraMap.MakeDomain(indexType, targetType, false);
				return new VallaraTypeExpression(mapDomain);
			}
			AddError(compileContext, VallaraExpressionsStrings.CannotApplyIndexTo(expression.ToString()));
			return new VallaraInvalidExpression();
		}

/** Parse a single term. This is useful for testing.
 */
		public VallaraExpression ParseTerm(VallaraCompilationContext compileContext, string s) {
			try {
				VallaraParsePosition point = new VallaraParsePosition(0);
				VallaraExpression term = _parseTerm(compileContext, s, point);
				VallaraString.ParseSpaces(s, point);
				// The term must use up the whole string, apart from trailing spaces.
				if (point.Index != s.Length) {
					AddError(compileContext, VallaraExpressionsStrings.IncompleteParsing(_formatScriptForErrors(s.Substring(point.Index))));
					return new VallaraInvalidExpression();
				}
				return term;
			} catch (Exception ex) {
				AddError(compileContext, ex, VallaraExpressionsStrings.CouldNotParseExpression(_formatScriptForErrors(s)));
				return new VallaraInvalidExpression();
			}
		}

	/**
	 * Read an expression into its tree form. When a parse position is
	 * given, parsing starts there and it's not required that the whole
	 * expression has been parsed. If the parse fails, an invalid
	 * expression is returned.
	 */
		public VallaraExpression ParseExpression(VallaraCompilationContext compileContext, string s, VallaraParsePosition pos) {
			// Without a start position, the whole string must parse. With one, parsing may stop
			// early, and the caller reads where it stopped from pos.
			VallaraParsePosition point = pos == null ? new VallaraParsePosition(0) : pos;
			try {
				VallaraExpression expr = _parseExpression(compileContext, s, point);
				VallaraString.ParseSpaces(s, point);
				if (expr is VallaraInvalidExpression)
					return expr;
				if (pos == null && point.Index != s.Length) {
					AddError(compileContext, VallaraExpressionsStrings.SyntaxErrorInExpression(_formatScriptForErrors(s.Substring(point.Index))), point);
					return new VallaraInvalidExpression();
				}
				return expr;
			} catch (Exception ex) {
				// Any exception thrown during parsing becomes a compile error at the last position
				// reached.
				AddError(compileContext, ex, Valdera.Kernel.Core.VallaraException.GetMessage(ex), point);
				return new VallaraInvalidExpression();
			}
		}

/** Parse an VallaraDomain string */
		VallaraDomain _parseDomain(VallaraCompilationContext compileContext, string str, VallaraParsePosition pos) {
			VallaraExpression expression;
			VallaraParsePosition startPos = new VallaraParsePosition(pos);
			VallaraString.ParseSpaces(str, startPos);
			string domName;
			try {
				// The type is parsed with no context, so any error throws and is caught below
				// instead of being collected.
				expression = ParseExpression(null, str, pos);
			} catch (Exception ex) {
				// With no position the whole string is reported as the bad type name. With one,
				// only the text actually consumed is reported.
				domName = (pos == null) ? str : str.Substring(startPos.Index, (pos.Index) - (startPos.Index)).Trim();
				AddError(compileContext, ex, VallaraExpressionsStrings.IsNotAValidType(domName, _formatScriptForErrors(str)), startPos);
				// Behaviors need decent missing domains
				return new VallaraInvalidDomain();
			}
			VallaraDomain domain = null;
			if (expression != null) domain = expression.TypeConstant;
			// An expression that parses but is not a type, such as "1 + 2", is also rejected. An
			// invalid domain is returned instead of null.
			if (domain == null) {
				domName = (pos == null) ? str : str.Substring(startPos.Index, (pos.Index) - (startPos.Index)).Trim();
				AddError(compileContext, VallaraExpressionsStrings.IsNotAValidType(domName, _formatScriptForErrors(str)), pos);
				// Behaviors need decent missing domains
				return new VallaraInvalidDomain();
			}
			return domain;
		}

		
	}
}
