/*
 * Data-free object standing for a successful operation result. Its factory, named "Success",
 * creates fresh instances for the framework.
 */
namespace Valdera.Kernel.Service
{
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;

	public sealed class VallaraSuccessValue : VallaraBaseObject
	{
		public VallaraSuccessValue() : base(DefaultFactory)
		{}

		public Factory GetFactory()
		{
			return DefaultFactory;
		}

		public static readonly Factory DefaultFactory = new VallaraSuccessValueFactory();

		internal class VallaraSuccessValueFactory : Factory
		{
			public VallaraSuccessValueFactory() : base("Success", typeof(VallaraSuccessValue))
			{}

			/// <summary>
			/// Ignores the manager, since there is no state to initialize.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraSuccessValue();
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
