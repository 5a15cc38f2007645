/*
 * Defines the fixed set of expression operators, each an immutable instance with a numeric code, a
 * text name, a precedence level and an arity. Static initialization builds two lookup tables, one
 * by name and one by boxed code, filling them through _register as the public operator fields are
 * initialized. The static constructor then adds FALSE, TRUE and the extra spelling "!=" before
 * making both tables read-only. Parse reads an operator from a string at a position, using the
 * name table for both words and one- or two-character punctuation. Nullary operators can turn
 * themselves into Boolean constant expressions, and a few report a Boolean result domain.
 */
namespace Valdera.Kernel.Expressions
{
	using System;

	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;

	/// <summary>
	/// Operators.
	/// </summary>
	public sealed class VallaraOperator :
		VallaraObject
	{
		//-----------------------------------
		// constants
		//-----------------------------------
		public const int Equal = 1;
		/// <summary>
		/// Codes 1 to 14 are binary, 30 is unary and 40/41 are nullary; they match the literals
		/// passed to _register below, and MakeExpression and ResultDomain switch on them.
		/// </summary>
		public const int NotEqual = 2;
		public const int LessThan = 3;
		public const int LessOrEqual = 4;
		public const int GreaterThan = 5;
		public const int GreaterOrEqual = 6;
		public const int And = 7;
		public const int Or = 8;
		public const int Plus = 9;
		public const int Minus = 10;
		public const int Multiply = 11;
		public const int Divide = 12;
		public const int Concat = 13;
		public const int Assign = 14;
		public const int Not = 30;
		public const int False = 40;
		public const int True = 41;

		//-----------------------------------
		// private fields
		//-----------------------------------
		private readonly int _code;
		/// <summary>
		/// The name is both the key in the by-name table and the text returned by ToString.
		/// </summary>
		private readonly string _name;
		private readonly PrecedenceEnum _precedence;
		private readonly int _arity;

		//-----------------------------------
		// private constructors
		//-----------------------------------
		private VallaraOperator( int code, string name, PrecedenceEnum precedence, int arity ) : base()
		{
			this._code = code;
			this._name = name;
			this._precedence = precedence;
			this._arity = arity;
		} // VallaraOperator

		//-----------------------------------
		// ToString
		//-----------------------------------
		public override string ToString()
		{
			return this._name;
		} // ToString

		//-----------------------------------
		// functional
		//-----------------------------------
		public int Code
		{
			get
			{
				return this._code;
			} // get
		} // Code

		public string Name
		{
			get
			{
				return this._name;
			} // get
		} // Name
			
		public PrecedenceEnum Precedence
		{
			get
			{
				return this._precedence;
			} // get
		} // Precedence

		public int Arity
		{
			get
			{
				return this._arity;
			} // get
		} // Arity

		/// <summary>
		///  Makes an expression that corresponds to this operator.
		///
		///  Presumes arity = 0 (otherwise asserts)
		/// </summary>
		public VallaraExpression MakeExpression()
		{
			// Only FALSE and TRUE pass both this check and the switch; any other code either fails
			// the assert or reaches the internal error.
			VallaraCore.Assert( this._arity == 0 );

			switch ( this._code )
			{
				case False:
					return new VallaraConstantExpression( VallaraBoolean.DefaultDomain, VallaraBoolean.False );
				case True:
					return new VallaraConstantExpression( VallaraBoolean.DefaultDomain, VallaraBoolean.True );
				default:
					throw VallaraCore.InternalError( "bad op: " + this._code );
			} // switch
		} // MakeExpression

		/// <summary>
		///  Returns the result domain of an expression with this operator.
		/// </summary>
		public VallaraDomain ResultDomain
		{
			get
			{
				// Only NOT, FALSE and TRUE have a result domain here; asking any binary operator
				// throws.
				switch ( this._code )
				{
					case Not:
						return VallaraBoolean.DefaultDomain;
					case False:
						return VallaraBoolean.DefaultDomain;
					case True:
						return VallaraBoolean.DefaultDomain;
					default:
						throw VallaraCore.InternalError( "bad op: " + this._code );
				} // switch
			} // get
		} // ResultDomain

		private static VallaraOperator _register( int code, string name, PrecedenceEnum precedence, int arity )
		{
			VallaraOperator op = new VallaraOperator( code, name, precedence, arity );
			// A repeated name or code replaces the earlier entry, so the last registration wins.
			_operatorsByName[ name ] = op; 
			_operatorsByCode[ VallaraInteger.Box( code )] = op;
			return op;
		} // _register

		private static void _endRegister()
		{
			// Called last in the static constructor, after every field initializer and extra
			// registration, so no entry is added once the tables are read-only.
			_operatorsByName.SetReadOnly();
			_operatorsByCode.SetReadOnly();
		} // _endRegister

		//-----------------------------------
		// lookup
		//-----------------------------------
		private static readonly VallaraHashtable _operatorsByName = new VallaraHashtable();
		/// <summary>
		/// Static initializers run in text order, so these tables must stay declared above the
		/// operator fields; otherwise _register would run before they exist.
		/// </summary>
		private static readonly VallaraHashtable _operatorsByCode = new VallaraHashtable();

		public static VallaraOperator GetByName( string name )
		{
			return (VallaraOperator)_operatorsByName[ name ];
		} // GetByName

		public static VallaraOperator GetByCode( int code )
		{
			return (VallaraOperator)_operatorsByCode[ VallaraInteger.Box( code )];
		} // GetByCode

		//-----------------------------------
		// parse
		//-----------------------------------
		public static VallaraOperator Parse( string s, VallaraParsePosition pos )
		{
			VallaraString.ParseSpaces( s, pos );
			int i = pos.Index;
			int l = s.Length;
			if ( i >= l )
				return null;
			char c = s[ i ];
			if ( char.IsLetter( c ))
			{
				// parse word
				VallaraParsePosition wp = new VallaraParsePosition( i );
				// The word is read on a separate position and upper-cased, so "and" finds "AND";
				// pos is only moved once the word is known to be an operator.
				string w = VallaraString.ParseWord( s, wp ).ToUpper();
				VallaraOperator op1 = GetByName( w );
				// An unknown word such as a column name returns null below and leaves pos at the
				// start of the word.
				if ( op1 != null )
				{
					pos.Index = wp.Index;
					return op1;
				} // if
			} // if
			else
			{
				// parse 2 char punctuation
				if ( i + 2 <= l )
				{
					// The two-character try comes first so that "<=5" yields "<=" and advances by
					// 2, not "<" followed by "=". For "<5" the pair "<5" finds nothing and the
					// single-character try below matches "<".
					VallaraOperator op2 = GetByName( s.Substring( i, ( i + 2 ) - i ));
					if ( op2 != null )
					{
						pos.Index = i + 2;
						return op2;
					} // if
				} // if
				// parse 1 char punctuation
				if ( i + 1 <= l )
				{
					// A single character that names no operator, such as "(", falls through to
					// null with pos not advanced past it.
					VallaraOperator op2 = GetByName( s.Substring( i, ( i + 1 ) - i ));
					if ( op2 != null )
					{
						pos.Index = i + 1;
						return op2;
					} // if
				} // if
			} // else
		
			return null;
		} // Parse

		/// <summary>
		///  Defines precedence levels of operators.
		/// </summary>
		[Serializable]
		public enum PrecedenceEnum
		{
			/// <summary>
			///  :=
			/// </summary>
			Assign = 1,
			/// <summary>
			///  AND OR
			/// </summary>
			Logical = 2,
			/// <summary>
			///  = &lt;&gt; !=
			/// </summary>
			Equality = 3,
			/// <summary>
			///  &gt; &gt;= &lt; &lt;=
			/// </summary>
			Comparison = 4,
			/// <summary>
			///  &amp;
			/// </summary>
			Concat = 5,
			/// <summary>
			///  + -
			/// </summary>
			Add = 6,
			/// <summary>
			///  * /
			/// </summary>
			Multiply = 7,
		}; // enum

		//-----------------------------------
		// operators
		//-----------------------------------
		public static readonly VallaraOperator EqualOperator = _register( 1, "=", PrecedenceEnum.Equality, 2 );
		/// <summary>
		/// This field holds the "&lt;&gt;" instance, but the static constructor later registers
		/// "!=" with the same code 2, so GetByCode(2) returns the "!=" instance while
		/// GetByName("&lt;&gt;") still returns this one.
		/// </summary>
		public static readonly VallaraOperator NotEqualOperator = _register( 2, "<>", PrecedenceEnum.Equality, 2 );
		public static readonly VallaraOperator LessThanOperator = _register( 3, "<", PrecedenceEnum.Comparison, 2 );
		public static readonly VallaraOperator LessOrEqualOperator = _register( 4, "<=", PrecedenceEnum.Comparison, 2 );
		public static readonly VallaraOperator GreaterThanOperator = _register( 5, ">", PrecedenceEnum.Comparison, 2 );
		public static readonly VallaraOperator GreaterOrEqualOperator = _register( 6, ">=", PrecedenceEnum.Comparison, 2 );
		public static readonly VallaraOperator AndOperator = _register( 7, "AND", PrecedenceEnum.Logical, 2 );
		public static readonly VallaraOperator OrOperator = _register( 8, "OR", PrecedenceEnum.Logical, 2 );
		public static readonly VallaraOperator PlusOperator = _register( 9, "+", PrecedenceEnum.Add, 2 );
		public static readonly VallaraOperator MinusOperator = _register( 10, "-", PrecedenceEnum.Add, 2 );
		public static readonly VallaraOperator MultiplyOperator = _register( 11, "*", PrecedenceEnum.Multiply, 2 );
		public static readonly VallaraOperator DivideOperator = _register( 12, "/", PrecedenceEnum.Multiply, 2 );
		public static readonly VallaraOperator ConcatOperator = _register( 13, "&", PrecedenceEnum.Concat, 2 );
		public static readonly VallaraOperator AssignOperator = _register( 14, ":=", PrecedenceEnum.Assign, 2 );
		public static readonly VallaraOperator NotOperator = _register( 30, "NOT", PrecedenceEnum.Logical, 1 );
		/// <summary>
		/// Runs after all the static field initializers above, so it can add further entries and
		/// then freeze both tables.
		/// </summary>
		static VallaraOperator()
		{
			// FALSE and TRUE get arity 0, which is the only arity MakeExpression accepts.
			_register( 40, "FALSE", PrecedenceEnum.Logical, 0 );
			_register( 41, "TRUE", PrecedenceEnum.Logical, 0 );
			// "!=" is parsed as an equality operator with code 2, but it is a separate instance
			// from NotEqualOperator, so reference comparisons against that field will not match
			// it.
			_register( 2, "!=", PrecedenceEnum.Equality, 2 );
			_endRegister();
		} // static ctor
	} // VallaraOperator
}
