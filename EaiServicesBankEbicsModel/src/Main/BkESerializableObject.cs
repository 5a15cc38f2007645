/*
 * Serializable object paired with a nested factory: the static FACTORY creates instances with or
 * without a main manager, and subclasses pass their own factory through the protected
 * constructors. Internal constructors always bind instances to FACTORY.
 */
using System;
using System.Resources;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

namespace Eai.Services.BankEbics.Model.Main
{
	[Serializable]
	public class BkESerializableObject : VallaraSerializableObject
	{
		public static readonly BkESerializableObject.Factory FACTORY = new Factory();

		protected BkESerializableObject(BkESerializableObject.Factory factory, object parent, VallaraMainManager mainManager) : 
				base(factory, parent, mainManager)
		{
		}

		/// <summary>
		/// Forwards a null main manager to the three-argument constructor; the internal
		/// two-constructor pair does the same.
		/// </summary>
		protected BkESerializableObject(BkESerializableObject.Factory factory, object parent) : 
				this(factory, parent, null)
		{
		}

		internal BkESerializableObject(object parent, VallaraMainManager mainManager) : 
				base(FACTORY, parent, mainManager)
		{
		}
		internal BkESerializableObject(object parent) : 
				this(parent, null)
		{
		}
		[Serializable]
		public class Factory : VallaraSerializableObject.Factory
		{
			/// <summary>
			/// Lets derived factories register their own name and type; the internal constructor
			/// fixes them to this class.
			/// </summary>
			protected Factory(string name, Type type) : 
					base(name, type)
			{
			}
			
			internal Factory() : 
					base("BkESerializableObject", typeof(BkESerializableObject))
			{
			}

			public override VallaraSerializableObject CreateObject(Object parent)
			{
				return new BkESerializableObject(parent);
			}

			/// <summary>
			/// Overload that also passes a main manager; the single-argument override leaves it
			/// null.
			/// </summary>
			public virtual VallaraSerializableObject CreateObject(Object parent, VallaraMainManager mainManager)
			{
				return new BkESerializableObject(parent, mainManager);
			}
		}
	}
}
