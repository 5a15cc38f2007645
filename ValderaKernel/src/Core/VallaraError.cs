using System;
using System.Data.SqlClient;

using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
	/// <summary>
	/// Severity label and message are what appear in the debugger.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("{_severity} : {_message}")]
	public sealed class VallaraError
	{
		public static readonly VallaraDomain Domain = VallaraDomain.ForType(typeof(VallaraError));
		
		private readonly VallaraPropertyContainer  _object;
		private readonly string                _property;
		/// <summary>
		/// The only mutable field: set through PropertyField after construction, and null until
		/// then.
		/// </summary>
		private string                         _propertyField;
		private readonly string                _message;
		private readonly string                _detailedMessage;
		private readonly SeverityEnum          _severity;

		/// <summary>
		/// Public callers cannot pass a detailed message; it stays null and DetailedMessage returns
		/// null.
		/// </summary>
		public VallaraError(VallaraError.SeverityEnum severity, VallaraPropertyContainer  obj, string property, string message) : this(severity,obj,property,message,null)
		{
			
		}

		internal VallaraError(VallaraError.SeverityEnum severity, VallaraPropertyContainer  obj, string property, string message, string detailedMessage)
		{
			_object  = obj;
			_property = property;
			_message = message;
			_severity = severity;
			_detailedMessage = detailedMessage;
		}
		/// <summary>
		/// Gets the message
		/// </summary>
		public string Message
		{
			get {return _message;}
		}
		/// <summary>
		/// Gets the detailed message
		/// </summary>

		public string DetailedMessage
		{
			get {return _detailedMessage;}
		}

		internal string MessageForExceptions
		{
			get
			{
				// Builds a summary such as "Error : Amount required on Amount /
				// <Object.ToString()>"; the property part is left out when it is null or empty,
				// and the object part when there is no object.
				string exceptionMessage = this.Severity.Label + " : " + this.Message;
				if (!string.IsNullOrEmpty(this.Property))
					exceptionMessage += " on " + this.Property;
				if (this.Object != null)
					exceptionMessage += " / " + this.Object;
				return exceptionMessage;
			}
		}
		/// <summary>
		/// Gets the property in error, relative to Object.
		/// </summary>
		public string Property
		{
			get {return _property;}
		}
		/// <summary>
		/// Gets the property in error If the Property is composed of many properties separated with . (as in Purchase.Vendor). 
		/// It gives the property of the last object (Address1 instead of Vendor.Address1 in the above example). Use Property to identify the right
		/// object instead.
		/// </summary>
		public string PropertyField
		{
			get {return _propertyField;}
			set {_propertyField = value;}
		}
		/// <summary>
		/// Gets the severity of the error.
		/// </summary>
		public SeverityEnum Severity
		{
			get {return _severity;}
		}
		/// <summary>
		/// Gets the object in error. Use this object to display the whole object : Object.ToString() produces a composed version : language dependent, containing all identifying information.
		/// </summary>
		public VallaraPropertyContainer Object
		{
			get {return _object;}
		}

		/// <summary>
		/// Pairs a short message with an optional detailed one for use inside the assembly.
		/// </summary>
		internal class ExtendedMessage
		{
			private string _message;
			private string _detailedMessage;

			internal ExtendedMessage(string message, string detailedMessage)
			{
				_message = message;
				_detailedMessage = detailedMessage;
			}

			internal string Message
			{
				get { return _message; }
			}
			internal string DetailedMessage
			{
				get { return _detailedMessage; }
			}
			internal string DetailedMessageIfSet
			{
				// Falls back to the short message when no detailed text was given, so callers
				// always get some text.
				get { return (string.IsNullOrEmpty(_detailedMessage)) ? _message : _detailedMessage; }
			}
		}

	/// <summary>
	/// Values for an error's severity. An error with a None severity doesn't generate a message.
	/// </summary>
	[Serializable]
	public sealed class SeverityEnum : VallaraEnum
	{
		/// <summary>
		/// The integer codes give severities an order from None to Error; the one-letter code is
		/// the value passed to the base as the SQL value.
		/// </summary>
		public static readonly SeverityEnum       None = new SeverityEnum(None_I
			, "N"
			, new VallaraStringResourceDelegate(() => { return VallaraCoreStringsBase.SeverityEnumNone; })
			);
		
		public static readonly SeverityEnum Information = new SeverityEnum(Information_I
			, "I"
			, new VallaraStringResourceDelegate(() => { return VallaraCoreStringsBase.SeverityEnumInformation; })
			);				
		
		public static readonly SeverityEnum    Warning = new SeverityEnum(Warning_I
			, "W"
			, new VallaraStringResourceDelegate(() => { return VallaraCoreStringsBase.SeverityEnumWarning; })
			);				
		
		public static readonly SeverityEnum      Error = new SeverityEnum(Error_I
			, "E"
			, new VallaraStringResourceDelegate(() => { return VallaraCoreStringsBase.SeverityEnumError; })
			);
		
		public static readonly VallaraDomain DefaultDomain = new VallaraEnum.Domain(typeof(SeverityEnum),true);

		private SeverityEnum(int i, string sqlValue, VallaraStringResourceDelegate resourceDelegate) : base(i,sqlValue,resourceDelegate)
		{
			
		}
		/// <summary>
		/// These constants are read by the static fields above during type initialization; a const
		/// is compiled in as its value, so the textual order does not matter here.
		/// </summary>
		private const int None_I          = 0;
		private const int Information_I   = 1;
		private const int Warning_I       = 2;
		private const int Error_I         = 3;
	}
	}
}
