/*
 * Wraps one VallaraCollection as a VallaraBaseObject. Its factory describes that collection as the
 * property "col", whose domain is built from VallaraValuePromptAction's factory, and it builds
 * empty wrappers.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Holds a collection of VallaraValuePromptAction objects.
	/// </summary>
	public sealed class VallaraValuePromptActionCol : VallaraBaseObject
	{
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraValuePromptActionColFactory();

		internal class VallaraValuePromptActionColFactory : VallaraBaseObject.Factory
		{
			private readonly VallaraProperty _col;
		
			public VallaraValuePromptActionColFactory() : base("VallaraValuePromptActionCol", typeof(VallaraValuePromptActionCol))
			{
				// The domain is built from VallaraValuePromptAction's factory, so the collection is
				// described as holding those objects.
				_col = new VallaraProperty(this, "col", VallaraCollection.MakeDomain(VallaraValuePromptAction.DefaultFactory));
			}

			/// <summary>
			/// The new wrapper's Col stays null until a collection is assigned.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraValuePromptActionCol();
			}

			protected internal override bool StandsForValue
			{
				get {return true;}
			}
		}



		/// <summary>
		/// Holds the collection passed in or set through Col. The setter stores whatever it is
		/// given, including null, with no check against the factory's domain.
		/// </summary>
		private VallaraCollection _col;

		public VallaraValuePromptActionCol(VallaraCollection col) : base(DefaultFactory)
		{
			_col = col;
		}

		public VallaraValuePromptActionCol() : base(DefaultFactory)
		{}
		
		public VallaraCollection Col {
			get {
				return _col;
			}
			set {
				_col = value;
			}
		}

		#region + VallaraBaseObject Members

		/// <summary>
		/// Returns the shared factory, the same one each constructor passes to the base class.
		/// </summary>
		public VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}
		#endregion

		}
}
