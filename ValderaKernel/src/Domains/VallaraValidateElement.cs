using System;
using Valdera.Kernel.Core;


namespace Valdera.Kernel.Domains
{
    #region Domains

    /// <summary>Domain that request a validation of a field for the HTML interface.</summary>
    public class VallaraValidateElement
    {
        /// <summary>Name of the field.</summary>
        private string _name;
        /// <summary>Type of the field.</summary>
        private FieldTypeEnum _type;

        /// <summary>Type of validation.</summary>
        private ValidationTypeEnum _validationType;
        /// <summary>Type of the operator.</summary>
        private OperatorEnum _operator;
        /// <summary>Type Format.</summary>
        private string _typeFormat;

        /// <summary>Message of error.</summary>
        private string _message;
        /// <summary>Value to compare (Type Compare) or range (Type Range) or script calcul (Type Script).</summary>
        private string _value;

        #region Constructor

        /// <summary>Create a VallaraValidateElement</summary>
        /// <param name="name">Name of the field.</param>
        /// <param name="type">Type of the field.</param>
        public VallaraValidateElement(string name, FieldTypeEnum type)
        {
            // This constructor leaves the validation type, operator, value and message unset. On
            // read they come back as Compare, Equal, an empty string and an empty string.
            // TypeFormat has no such fallback and reads as null.
            _name = name;
            // The field type decides IsDate and IsNumber. Only Date, Integer and Decimal make
            // either one true; every other field type, including Default, makes both false.
            _type = type;
        }

        /// <summary>Create a VallaraValidateElement</summary>
        /// <param name="name">Name of the field.</param>
        /// <param name="type">Type of validation.</param>
        /// <param name="message">Message of error.</param>
        public VallaraValidateElement(string name, ValidationTypeEnum type, string message)
        {
            // This constructor leaves the field type unset, so Type stays null until assigned, and
            // IsDate and IsNumber are then false. Set Type before relying on either check.
            _name = name;
            // The validation type is stored as given. If null is passed, the ValidationType
            // property still reads as Compare, because the getter substitutes Compare for a null
            // value.
            _validationType = type;
            // A null message is kept here as null. The Message property turns it into an empty
            // string on read, so callers never see null from Message.
            _message = message;
        }

        #endregion

        #region Having method

        /// <summary>Get if the field is a date field.</summary>
        public bool IsDate { get { return IsDateForType(_type); } }
        /// <summary>Get if the field is a number field.</summary>
        public bool IsNumber { get { return IsNumberForType(_type); } }

        /// <summary>Test if the type corresponds to a Date validation</summary>
        /// <param name="type">The tested type.</param>
        /// <returns>True if the tested type corresponds to a Date validation else false.</returns>
        public static bool IsDateForType(FieldTypeEnum type)
        {
            // This compares references to the shared static instance, not the numbers or texts. A
            // FieldTypeEnum counts as a date only when it is the Date instance itself.
            return type == FieldTypeEnum.Date;
        }
        /// <summary>Test if the type corresponds to a Number validation</summary>
        /// <param name="type">The tested type.</param>
        /// <returns>True if the tested type corresponds to a Number validation else false.</returns>
        public static bool IsNumberForType(FieldTypeEnum type)
        {
            // Integer and Decimal are both treated as numbers, so a check written for numbers
            // applies to either one. Adding another numeric field type means extending this test;
            // otherwise IsNumber stays false for it.
            return type == FieldTypeEnum.Integer || type == FieldTypeEnum.Decimal;
        }
        #endregion

        #region Property

        /// <summary>Message of error.</summary>
        public string Message { get { return Sage.Common.Tools.Base.StringHelper.EmptyIfNull(_message); } set { _message = value; } }
        /// <summary>Type of validation.</summary>
        public ValidationTypeEnum ValidationType { get { return _validationType == null ? ValidationTypeEnum.Compare : _validationType; } set { _validationType = value; } }
        /// <summary>Value to compare (Type Compare) or range (Type Range) or script calcul (Type Script).</summary>
        public string Value { get { return _value == null ? "" : _value; } set { _value = value; } }
        /// <summary>Operator of the validation.</summary>
        public OperatorEnum Operator { get { return _operator == null ? OperatorEnum.Equal : _operator; } set { _operator = value; } }
        /// <summary>TypeFormat of the field to validated as suggested by the query generator.<summary>
        public string TypeFormat { get { return _typeFormat; } set { _typeFormat = value; } }
        /// <summary>Type of the field.</summary>
        public FieldTypeEnum Type { get { return _type; } set { _type = value; } }
        /// <summary>Name of the field.</summary>
        public string Name { get { return _name; } }
        #endregion

        #region Enumerator

        /// <summary>will be defined at the time as enumeration.<summary>
        [Serializable()]
        public sealed class ValidationTypeEnum : VallaraEnum
        {
            /// <summary>default.<summary>
            public const int Default_I = 1;
            /// <summary>Compare.<summary>
            public const int Compare_I = 1;
            /// <summary>Range.<summary>
            public const int Range_I = 2;
            /// <summary>Expression.<summary>
            public const int Expression_I = 3;
            /// <summary>Mandatory.<summary>
            public const int Mandatory_I = 4;
            /// <summary>Script.<summary>
            public const int Script_I = 5;
            /// <summary>InlineScript.<summary>
            public const int InlineScript_I = 6;
            /// <summary>Length.<summary>
            public const int Length_I = 7;
            /// <summary>Positive.<summary>
            public const int Positive_I = 8;
            /// <summary>Uppercase.<summary>
            public const int Uppercase_I = 9;
            /// <summary>Type.<summary>
            public const int Type_I = 10;

 


            /// <summary>
            /// The constructor is private, so the only validation types are the static instances
            /// declared below. Each one pairs an integer code with a lowercase text. Default and
            /// Type carry an empty text, so neither can be told apart from the other by its text
            /// alone.
            /// </summary>
            private ValidationTypeEnum(int i, string sqlValue)
                : base(i, sqlValue)
            {
            }


            /// <summary>Default.</summary>
            public static readonly ValidationTypeEnum Default = new ValidationTypeEnum(Default_I, "");
            /// <summary>Compare.</summary>
            public static readonly ValidationTypeEnum Compare = new ValidationTypeEnum(Compare_I, "compare");
            /// <summary>Range.</summary>
            public static readonly ValidationTypeEnum Range = new ValidationTypeEnum(Range_I, "range");
            /// <summary>Expression.</summary>
            public static readonly ValidationTypeEnum Expression = new ValidationTypeEnum(Expression_I, "expression");
            /// <summary>Mandatory.</summary>
            public static readonly ValidationTypeEnum Mandatory = new ValidationTypeEnum(Mandatory_I, "mandatory");
            /// <summary>Script.</summary>
            public static readonly ValidationTypeEnum Script = new ValidationTypeEnum(Script_I, "script");
            /// <summary>InlineScript.</summary>
            public static readonly ValidationTypeEnum InlineScript = new ValidationTypeEnum(InlineScript_I, "inlinescript");
            /// <summary>Length.</summary>
            public static readonly ValidationTypeEnum Length = new ValidationTypeEnum(Length_I, "length");
            /// <summary>Positive.</summary>
            public static readonly ValidationTypeEnum Positive = new ValidationTypeEnum(Positive_I, "positive");
            /// <summary>Uppercase.</summary>
            public static readonly ValidationTypeEnum Uppercase = new ValidationTypeEnum(Uppercase_I, "uppercase");
            /// <summary>Type.</summary>
            public static readonly ValidationTypeEnum Type = new ValidationTypeEnum(Type_I, "");

            

            /// <summary>The default enumeration domain.<summary>
            public static readonly VallaraEnum.Domain DefaultDomain = new VallaraEnum.Domain(typeof(ValidationTypeEnum),
                true, VallaraString.DefaultDomain);
        }
    
        /// <summary>will be defined at the time as enumeration.<summary>
        [Serializable()]
        public sealed class OperatorEnum : VallaraEnum
        {
            /// <summary>Equal.<summary>
            public const int Equal_I = 1;
            /// <summary>NotEqual.<summary>
            public const int NotEqual_I = 2;
            /// <summary>LessThan.<summary>
            public const int LessThan_I = 3;
            /// <summary>LessOrEqual.<summary>
            public const int LessOrEqual_I = 4;
            /// <summary>GreaterThan.<summary>
            public const int GreaterThan_I = 5;
            /// <summary>GreaterOrEqual.<summary>
            public const int GreaterOrEqual_I = 6;
            /// <summary>And.<summary>
            public const int And_I = 7;
            /// <summary>Or.<summary>
            public const int Or_I = 8;
            /// <summary>Exclude.<summary>
            public const int Exclude_I = 9;
            /// <summary>Include.<summary>
            public const int Include_I = 10;
            /// <summary>None.</summary>
            public const int None_I = 11;

            


            /// <summary>
            /// The constructor is private, so the only operators are the static instances below.
            /// Their texts are the comparison symbols, such as "=", "&lt;&gt;", "&lt;", "&lt;=",
            /// "&gt;" and "&gt;=", followed by the words "and", "or", "exclude" and "include". None
            /// carries an empty text. The Operator property falls back to Equal, not None, when no
            /// operator was set.
            /// </summary>
            private OperatorEnum(int i, string sqlValue)
                : base(i, sqlValue)
            {
            }


            /// <summary>Equal.</summary>
            public static readonly OperatorEnum Equal = new OperatorEnum(Equal_I, "=");
            /// <summary>NotEqual.</summary>
            public static readonly OperatorEnum NotEqual = new OperatorEnum(NotEqual_I, "<>");
            /// <summary>LessThan.</summary>
            public static readonly OperatorEnum LessThan = new OperatorEnum(LessThan_I, "<");
            /// <summary>LessOrEqual.</summary>
            public static readonly OperatorEnum LessOrEqual = new OperatorEnum(LessOrEqual_I, "<=");
            /// <summary>GreaterThan.</summary>
            public static readonly OperatorEnum GreaterThan = new OperatorEnum(GreaterThan_I, ">");
            /// <summary>GreaterOrEqual.</summary>
            public static readonly OperatorEnum GreaterOrEqual = new OperatorEnum(GreaterOrEqual_I, ">=");
            /// <summary>And.</summary>
            public static readonly OperatorEnum And = new OperatorEnum(And_I, "and");
            /// <summary>Or.</summary>
            public static readonly OperatorEnum Or = new OperatorEnum(Or_I, "or");
            /// <summary>Exclude.</summary>
            public static readonly OperatorEnum Exclude = new OperatorEnum(Exclude_I, "exclude");
            /// <summary>Include.</summary>
            public static readonly OperatorEnum Include = new OperatorEnum(Include_I, "include");
            /// <summary>None.</summary>
            public static readonly OperatorEnum None = new OperatorEnum(None_I, "");

            #region Domain

            /// <summary>The default enumeration domain.<summary>
            public static readonly VallaraEnum.Domain DefaultDomain = new VallaraEnum.Domain(typeof(OperatorEnum),
                true, VallaraString.DefaultDomain);

            #endregion
        }
    
        /// <summary>will be defined at the time as enumeration.</summary>
        [Serializable()]
        public sealed class FieldTypeEnum : VallaraEnum
        {
            /// <summary>default.<summary>
            public const int Default_I = 1;
            /// <summary>Date.<summary>
            public const int Date_I = 2;
            /// <summary>Decimal.<summary>
            public const int Decimal_I = 3;
            /// <summary>Text.<summary>
            public const int Text_I = 4;
            /// <summary>Automatic.<summary>
            public const int Automatic_I = 5;
            /// <summary>CheckBox.<summary>
            public const int CheckBox_I = 6;
            /// <summary>InputRadio.<summary>
            public const int InputRadio_I = 7;
            /// <summary>ComboboxLabelPrefix.<summary>
            public const int ComboboxLabelPrefix_I = 8;
            /// <summary>Button.<summary>
            public const int Button_I = 9;
            /// <summary>Integer.<summary>
            public const int Integer_I = 10;

            

            /// <summary>
            /// The constructor is private, so the only field types are the static instances below.
            /// Each text is the short name paired with that type's code, for example "date" with
            /// code 2 and "integer" with code 10. Default has an empty text. Integer has the
            /// highest code, 10, even though it is declared last.
            /// </summary>
            private FieldTypeEnum(int i, string sqlValue)
                : base(i, sqlValue)
            {
            }


            /// <summary>Default.</summary>
            public static readonly FieldTypeEnum Default = new FieldTypeEnum(Default_I, "");
            /// <summary>Date.</summary>
            public static readonly FieldTypeEnum Date = new FieldTypeEnum(Date_I, "date");
            /// <summary>Decimal.</summary>
            public static readonly FieldTypeEnum Decimal = new FieldTypeEnum(Decimal_I, "decimal");
            /// <summary>Text.</summary>
            public static readonly FieldTypeEnum Text = new FieldTypeEnum(Text_I, "text");
            /// <summary>Automatic.</summary>
            public static readonly FieldTypeEnum Automatic = new FieldTypeEnum(Automatic_I, "auto");
            /// <summary>CheckBox.</summary>
            public static readonly FieldTypeEnum CheckBox = new FieldTypeEnum(CheckBox_I, "checkbox");
            /// <summary>InputRadio.</summary>
            public static readonly FieldTypeEnum InputRadio = new FieldTypeEnum(InputRadio_I, "radio");
            /// <summary>ComboboxLabelPrefix.</summary>
            public static readonly FieldTypeEnum ComboboxLabelPrefix = new FieldTypeEnum(ComboboxLabelPrefix_I, "sgxcmblbl"); /* label of select */
            /// <summary>Button.</summary>
            public static readonly FieldTypeEnum Button = new FieldTypeEnum(Button_I, "button");

            /// <summary>Integer.</summary>
            public static readonly FieldTypeEnum Integer = new FieldTypeEnum(Integer_I, "integer");

 
            #region Domain

            /// <summary>The default enumeration domain.<summary>
            public static readonly VallaraEnum.Domain DefaultDomain = new VallaraEnum.Domain(typeof(FieldTypeEnum),
                true, VallaraString.DefaultDomain);

            #endregion
        }
        #endregion
    }
    #endregion
}
