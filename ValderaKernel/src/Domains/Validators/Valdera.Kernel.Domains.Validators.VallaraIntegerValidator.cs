using Valdera.Kernel.Core;

namespace Valdera.Kernel.Domains.Validators
{
	/// <summary>
	/// Validator class for VallaraInteger type
	/// </summary>
	public class VallaraIntegerValidator : IVallaraValidator
	{
		#region Attributes

		private long? _minValue;
		private long? _maxValue;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public VallaraIntegerValidator()
		{
		}

		/// <summary>
		/// Constructs a validator given a minimum value and a maximum value
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		public VallaraIntegerValidator(long minValue, long maxValue)
			: this()
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}

		/// <summary>
		/// Constructs a validator given a domain
		/// </summary>
		/// <param name="domain"></param>
		public VallaraIntegerValidator(VallaraInteger.Domain domain)
			: this(domain.MinValue, domain.MaxValue)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the minimum value for the validator
		/// </summary>
		public long? MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		/// <summary>
		/// Gets or sets the maximum value for the validator
		/// </summary>
		public long? MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Performs a validation and optionnaly fixes a string representation of an integer to fit the validator's domain
		/// </summary>
		/// <param name="value"></param>
		/// <param name="fixedValue"></param>
		/// <returns></returns>
		public string GetErrorMessage(string value, out string fixedValue)
		{
			VallaraInteger.Domain intDomain = VallaraInteger.Int64Domain;
			fixedValue = null;
			long longValue;

			// Parsing exceptions are handled
			try { longValue = (long)intDomain.ParseValue(value); }
			catch { return VallaraInteger.Domain.GetTypeErrorMessage(); }

			// A null limit skips that bound, so the default constructor accepts any long.
			if (this.MinValue != null && longValue < MinValue)
				return VallaraCoreStrings.NumberMustBeGreaterThanOrEqual(MinValue.Value);
			if (this.MaxValue != null && longValue > this.MaxValue)
				return VallaraCoreStrings.NumberMustBeLowerThanOrEqual(MaxValue.Value);

			return null;
		}

		#endregion
	}
}
