/*
 * Holds the message and remote traceback of a failed service operation as a kernel object. Its
 * nested factory declares the two string properties and creates empty instances, which the
 * properties then fill.
 */
namespace Valdera.Kernel.Service
{
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;

	/// <summary>
	/// The "Exception" element that a service answers instead of its results when an operation
	/// fails (see VallaraServiceHttpHandlerBase): the message and the remote traceback.
	/// </summary>
	public sealed class VallaraExceptionValue : VallaraBaseObject
	{
		private string _message;
		private string _traceback;

		public VallaraExceptionValue() : base(DefaultFactory)
		{}

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		public string Traceback
		{
			get { return _traceback; }
			set { _traceback = value; }
		}

		public Factory GetFactory()
		{
			return DefaultFactory;
		}

		/// <summary>
		/// Every instance uses this one shared factory: the constructor passes it to the base
		/// class, and GetFactory returns it.
		/// </summary>
		public static readonly Factory DefaultFactory = new VallaraExceptionValueFactory();

		internal class VallaraExceptionValueFactory : Factory
		{
			private readonly VallaraProperty _message;
			private readonly VallaraProperty _traceback;

			public VallaraExceptionValueFactory() : base("Exception", typeof(VallaraExceptionValue))
			{
				_message = new VallaraProperty(this, "message", VallaraString.DefaultDomain);
				_traceback = new VallaraProperty(this, "traceback", VallaraString.DefaultDomain);
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraExceptionValue();
			}

			protected internal override bool StandsForValue
			{
				get
				{
					return true;
				}
			}
		}
	}
}
