using Valdera.Kernel.Core;

namespace Valdera.Kernel.Domains.Validators
{
	/// <summary>
	/// Validator for decimal type
	/// </summary>
	public class VallaraDecimalValidator: IVallaraValidator
	{
		#region Attributes

		private decimal? _minValue;
		private decimal? _maxValue;
		private int _scale;
		private int _precision;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public VallaraDecimalValidator()
		{
		}

		/// <summary>
		/// Creates a validator with a minimum value and a maximum value
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		public VallaraDecimalValidator(decimal minValue, decimal maxValue) : this()
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}

		/// <summary>
		/// Creates a validator with precision and scale
		/// </summary>
		/// <param name="precision"></param>
		/// <param name="scale"></param>
		public VallaraDecimalValidator(int precision, int scale) : this()
		{
			_precision = precision;
			_scale = scale;
		}

		/// <summary>
		/// Creates a validator with a minimum value, a maximum value, a precision and a scale
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		/// <param name="precision"></param>
		/// <param name="scale"></param>
		public VallaraDecimalValidator(decimal minValue, decimal maxValue, int precision, int scale) : this(minValue, maxValue)
		{
			_precision = precision;
			_scale = scale;
		}

		/// <summary>
		/// Creates a validator from a decimal domain
		/// </summary>
		/// <param name="domain"></param>
		public VallaraDecimalValidator(VallaraDecimal.Domain domain) : this(domain.Precision, domain.Scale)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the minimum value for th validator
		/// </summary>
		public decimal? MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		/// <summary>
		/// Gets or sets the maximum value for the validator
		/// </summary>
		public decimal? MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		/// <summary>
		/// Gets or sets the scale for the validator
		/// </summary>
		public int Scale
		{
			get { return _scale; }
			set { _scale = value; }
		}

		/// <summary>
		/// Gets or sets the precision for the validator
		/// </summary>
		public int Precision
		{
			get { return _precision; }
			set { _precision = value; }
		}

		#endregion
							
		#region Methods
		
		/// <summary>
		/// Performs a validation and optionnaly fixes a string representation of a decimal to fit the validator's domain
		/// </summary>
		/// <param name="value"></param>
		/// <param name="fixedValue"></param>
		/// <returns></returns>
		public string GetErrorMessage(string value, out string fixedValue)
		{
			string checkedValue = null;

			fixedValue = null;
			try
			{
				// Checks for validity and scales the value if needed (parsing exceptions are handled)
				checkedValue = VallaraDecimal.CheckDecimalFormat(value, this.Precision, this.Scale);
			}
			catch (VallaraException e)
			{
				return e.Message;
			}

			// A null or empty result means no correction; a result that differs from the input is
			// returned as the suggested fixed value.
			if (!string.IsNullOrEmpty(checkedValue)) //May be null if the value is null
			{
				if (checkedValue != value) // if the string changed it is an auto fix
					fixedValue = checkedValue;
			}

			// min/max validation
			VallaraErrorContainer errorContainer = new VallaraErrorContainer();
			// Range checks use the original input, not the corrected string.
			decimal dValue = (decimal)VallaraDecimal.DefaultDomain.EditParse(null, null, value, errorContainer);

			if(!errorContainer.IsAccepted(false))
				return errorContainer.GlobalMessage;
			// A limit left null skips that bound; the default constructor has no range limits and
			// precision and scale 0.
			if (this.MinValue != null && dValue < MinValue)
				return VallaraCoreStrings.NumberMustBeGreaterThanOrEqual(MinValue.Value);
			if (this.MaxValue != null && dValue > MaxValue)
				return VallaraCoreStrings.NumberMustBeLowerThanOrEqual(MaxValue.Value);

			return null;
		}

		#endregion
	}
}
