/*
 * Describes one submitted form field by its name, its field type, an IsUpper flag and an optional
 * binding expression. The type is fixed by the constructor, while the other values can be set
 * later. IsCheckBox and IsRadio delegate to static helpers, so callers can test a type without an
 * instance.
 */
namespace Valdaza.Kernel.Core.Render
{
	/// <summary>
	/// Summary description for SubmitElement.
	/// </summary>
	public sealed class SubmitElement 
	{
		private string _name;
		private Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum _type;
		private bool _isUpper;
		private Valdera.Kernel.Expressions.VallaraExpression _bindingExpression;

		public SubmitElement(string name, Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum type)
		{
			_name = name;
			_type = type;
			// IsUpper starts false, and BindingExpression stays null until it is assigned.
			_isUpper = false;
		}

		public bool IsUpper
		{
			get 
			{
				return _isUpper;
			}
			set 
			{
				_isUpper = value;
			}
		}

		public string Name
		{
			get 
			{
				return _name;
			}
			set 
			{
				_name = value;
			}
		}

		/// <summary>
		/// Read-only because there is no setter, so the constructor's type stays for the life of
		/// the object.
		/// </summary>
		public Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum Type
		{
			get 
			{
				return _type;
			}
		}

		public bool IsCheckBox
		{
			get
			{
				return IsCheckBoxS(_type);
			}
		}

		public bool IsRadio
		{
			get
			{
				return IsRadioS(_type);
			}
		}

		/// <summary>
		/// True only for CheckBox; every other type, including InputRadio, gives false.
		/// </summary>
		public static bool IsCheckBoxS( Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum type)
		{
			return type == Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum.CheckBox;
		}

		public static bool IsRadioS( Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum type)
		{
			return type == Valdera.Kernel.Domains.VallaraValidateElement.FieldTypeEnum.InputRadio;
		}


		public Valdera.Kernel.Expressions.VallaraExpression BindingExpression
		{
			get 
			{
				return _bindingExpression;
			}
			set 
			{
				_bindingExpression = value;
			}
		}
	}
}
