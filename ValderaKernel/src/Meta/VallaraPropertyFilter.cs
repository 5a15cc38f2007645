/*
 * Holds one filter operator and turns it into expression text around a property expression, with
 * "?" as the placeholder for the compared value. Comparison operators produce infix text. Text
 * operators produce calls to VallaraString helpers that carry a case-insensitivity flag. OpEnum
 * lists the twelve operators, each with a code, a localized label delegate, a glossary id and a
 * unary flag. GetBinaryOperator maps only the five comparison operators onto VallaraOperator
 * instances.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
	public class VallaraPropertyFilter
	{
		private OpEnum _operator;
		
		public VallaraPropertyFilter()
		{
		}

		public OpEnum Operator 
		{
			get{ return _operator; }
			set{ _operator = value; }
		}

		/// <summary>
		/// Virtual so a subclass can change it. The bool is concatenated into the text, and C#
		/// renders it as "True" or "False": Containing on "Name" gives
		/// "VallaraString.Contains(Name, ?, True)".
		/// </summary>
		protected internal virtual bool _ignoreCase()
		{
			return true;
		}

		/// <summary>
		/// Static and constant true, so Before and After build the PrefixCompare form.
		/// </summary>
		protected internal static bool _isString()
		{
			return true;
		}

		public override string ToString()
		{
			// _operator stays null until Operator is set, giving "undefined".
			if (_operator != null)
				return _operator.Label;
			else
				return "undefined";
		}

		/// <summary>
		/// Example: StartingWith with propExp "Name" yields "VallaraString.StartsWith(Name, ?,
		/// True)". IsNull yields "Name = null" with no placeholder. An unset operator falls through
		/// to the exception with an empty operator text.
		/// </summary>
		public String GetExpression(string propExp)
		{
			if (_operator == VallaraPropertyFilter.OpEnum.EqualTo)
				return propExp + " = ?";
			
			else if (_operator == VallaraPropertyFilter.OpEnum.LessThan)
				return propExp + " < ?";
			
			else if (_operator == VallaraPropertyFilter.OpEnum.GreaterThan)
				return propExp + " > ?";
			
			else if (_operator == VallaraPropertyFilter.OpEnum.LessThanOrEqual)
				return propExp + " <= ?";
			
			else if (_operator == VallaraPropertyFilter.OpEnum.GreaterThanOrEqual)
				return propExp + " >= ?";

			else if (_operator == VallaraPropertyFilter.OpEnum.Before)
				return _isString() ? "VallaraString.PrefixCompare(" + propExp + ", ?, " + _ignoreCase() + ") <= 0" : propExp + " <= ?";

			else if (_operator == VallaraPropertyFilter.OpEnum.After)
				return _isString() ? "VallaraString.PrefixCompare(" + propExp + ", ?, " + _ignoreCase() + ") >= 0" : propExp + " >= ?";

			else if (_operator == VallaraPropertyFilter.OpEnum.StartingWith)
				return "VallaraString.StartsWith(" + propExp + ", ?, " + _ignoreCase() + ")";
			
			else if (_operator == VallaraPropertyFilter.OpEnum.EndingWith)
				return "VallaraString.EndsWith(" + propExp + ", ?, " + _ignoreCase() + ")";
			
			else if (_operator == VallaraPropertyFilter.OpEnum.Containing)
				return "VallaraString.Contains(" + propExp + ", ?, " + _ignoreCase() + ")";

			else if (_operator == VallaraPropertyFilter.OpEnum.Matching)
				return "VallaraString.Matches(" + propExp + ", ?, " + _ignoreCase() + ")";

			else if (_operator == VallaraPropertyFilter.OpEnum.IsNull)
				return propExp + " = null";

			else
				throw new VallaraException("bad operator: " + _operator);
		}

		/// <summary>
		/// The codes passed to GetByCode differ from the OpEnum codes: EqualTo 1→1, LessThan 2→3,
		/// GreaterThan 3→5, LessThanOrEqual 4→4, GreaterThanOrEqual 5→6. Text operators and IsNull
		/// get null.
		/// </summary>
		public static VallaraOperator GetBinaryOperator(OpEnum op)
		{
			if (op == VallaraPropertyFilter.OpEnum.EqualTo)
				return VallaraOperator.GetByCode(1);
			
			else if (op == VallaraPropertyFilter.OpEnum.LessThan)
				return VallaraOperator.GetByCode(3);
			
			else if (op == VallaraPropertyFilter.OpEnum.GreaterThan)
				return VallaraOperator.GetByCode(5);
			
			else if (op == VallaraPropertyFilter.OpEnum.LessThanOrEqual)
				return VallaraOperator.GetByCode(4);
			
			else if (op == VallaraPropertyFilter.OpEnum.GreaterThanOrEqual)
				return VallaraOperator.GetByCode(6);
			
			else
				return null;
		}

		#region OpEnum
		/// <summary>
		/// public and static members must follow definition order
		/// </summary>
		[Serializable]
			public class OpEnum : VallaraEnum
		{
			/// <summary>
			/// Codes run 1 to 12 in declaration order. The last argument is the unary flag.
			/// </summary>
			public static readonly OpEnum EqualTo = new OpEnum(1, delegate { return VallaraMetaStringsBase.EnumFilterEqualTo; }, "EqualTo", false);
			public static readonly OpEnum LessThan = new OpEnum(2, delegate { return VallaraMetaStringsBase.EnumFilterLessThan; }, "LessThan", false);
			public static readonly OpEnum GreaterThan = new OpEnum(3, delegate { return VallaraMetaStringsBase.EnumFilterGreaterThan; }, "GreaterThan", false);
			public static readonly OpEnum LessThanOrEqual = new OpEnum(4, delegate { return VallaraMetaStringsBase.EnumFilterLessThanOrEqual; }, "LessThanOrEqual", false);
			public static readonly OpEnum GreaterThanOrEqual = new OpEnum(5, delegate { return VallaraMetaStringsBase.EnumFilterGreaterThanOrEqual; }, "GreaterThanOrEqual", false);
			public static readonly OpEnum Before = new OpEnum(6, delegate { return VallaraMetaStringsBase.EnumFilterBefore; }, "Before", false);
			public static readonly OpEnum After = new OpEnum(7, delegate { return VallaraMetaStringsBase.EnumFilterAfter; }, "After", false);
			public static readonly OpEnum StartingWith = new OpEnum(8, delegate { return VallaraMetaStringsBase.EnumFilterStartingWith; }, "StartingWith", false);
			public static readonly OpEnum EndingWith = new OpEnum(9, delegate { return VallaraMetaStringsBase.EnumFilterEndingWith; }, "EndingWith", false);
			public static readonly OpEnum Containing = new OpEnum(10, delegate { return VallaraMetaStringsBase.EnumFilterContaining; }, "Containing", false);
			public static readonly OpEnum Matching = new OpEnum(11, delegate { return VallaraMetaStringsBase.EnumFilterMatching; }, "Matching", false);
			/// <summary>
			/// IsNull is the only operator with the unary flag set, matching GetExpression emitting
			/// no placeholder for it.
			/// </summary>
			public static readonly OpEnum IsNull = new OpEnum(12, delegate { return VallaraMetaStringsBase.EnumFilterIsNull; }, "IsNull", true);

			/// <summary>
			/// Static initializers run in textual order, so all twelve values already exist when
			/// this domain is built.
			/// </summary>
			public static readonly VallaraEnum.Domain DefaultDomain = new VallaraEnum.Domain(typeof(OpEnum), true, VallaraString.DefaultDomain);


			private string _glossaryId;
			private bool _isUnary;

			/// <summary>
			/// The glossary id goes to the base as its second argument and is also kept for
			/// CommonGlossaryId.
			/// </summary>
			private OpEnum(int i, VallaraStringResourceDelegate resourceDelegate, string glossaryId, bool isUnary) :  base(i, glossaryId, resourceDelegate)
			{
				_glossaryId = glossaryId;
				_isUnary = isUnary;
			}

			/// <summary>
			/// This constructor leaves _glossaryId null and _isUnary false, so CommonGlossaryId
			/// yields just "Filter".
			/// </summary>
			protected OpEnum(	int i, object sqlValue, VallaraStringResourceDelegate resourceDelegate) : base(	i, sqlValue, resourceDelegate)
			{
			}

			public string CommonGlossaryId
			{
				// Example: EqualTo gives "FilterEqualTo".
				get{ return "Filter" + _glossaryId; }
			}

			public bool IsUnary
			{
				get
				{
					return _isUnary;
				}
			}
		}
		#endregion
	}
}
