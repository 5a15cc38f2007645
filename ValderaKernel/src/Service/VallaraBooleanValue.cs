/*
 * Wraps one bool as a framework object whose two properties share a single field. Its factory
 * registers the type under the name "BooleanValue" and describes one member "booleanValue" over
 * the boolean domain. It also creates blank instances for the framework.
 */
namespace Valdera.Kernel.Service
{
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;

	public sealed class VallaraBooleanValue : VallaraBaseObject
	{
		private bool _booleanValue;

		public VallaraBooleanValue(bool booleanValue) : base(DefaultFactory)
		{
			_booleanValue = booleanValue;
		}

		/// <summary>
		/// The parameterless form leaves the value false, which is what the factory's NewInstance
		/// produces.
		/// </summary>
		public VallaraBooleanValue() : base(DefaultFactory)
		{}

		public bool BoolValue
		{
			get
			{
				return _booleanValue;
			}
			set
			{
				_booleanValue = value;
			}
		}

		public bool BooleanValue
		{
			get
			{
				return _booleanValue;
			}
			set
			{
				_booleanValue = value;
			}
		}

		public Factory GetFactory()
		{
			return DefaultFactory;
		}

		public static readonly Factory DefaultFactory = new VallaraBooleanValueFactory();

		internal class VallaraBooleanValueFactory : Factory
		{
			private readonly VallaraProperty _booleanValue;

			public VallaraBooleanValueFactory() : base("BooleanValue", typeof(VallaraBooleanValue))
			{
				// The field is only assigned here; the property is built with this factory as its
				// owner and the boolean domain as its type.
				_booleanValue = new VallaraProperty(this, "booleanValue", VallaraBoolean.DefaultDomain);
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				// The manager argument is ignored and the new value starts as false.
				return new VallaraBooleanValue();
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
