/*
 * Defines a serializable object on VallaraSerializableObject, together with its own nested
 * factory. The internal constructors pass the shared static FACTORY to the base. The protected
 * constructors let subclasses pass their own factory instead. The two-argument constructor forms
 * pass a null main manager. The factory's two CreateObject methods build plain instances with or
 * without a main manager.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Eai.Shell.Model.Main
{
	/// <summary>
	/// VallaraSerializableObject
	/// </summary>
	[Serializable]
	public class EaiSerializableObject : VallaraSerializableObject
	{
		#region Constructors and Destructor
		/// <summary>
		/// Constructor for EaiSerializableObject
		/// </summary>
		protected EaiSerializableObject(EaiSerializableObject.Factory factory,object parent,VallaraMainManager mainManager):base(factory,parent,mainManager)
		{
		}

		protected EaiSerializableObject(EaiSerializableObject.Factory factory,object parent):this(factory,parent,null)
		{
		}

		/// <summary>
		/// Constructor for EaiSerializableObject
		/// </summary>
		internal EaiSerializableObject(object parent,VallaraMainManager mainManager):base(FACTORY,parent,mainManager)
		{
		}
		internal EaiSerializableObject(object parent):this(parent,null)
		{
		}

		#endregion

		/// <summary>
		/// The static field is initialised before any instance is built, so the internal
		/// constructors can always hand it to the base.
		/// </summary>
		public static readonly EaiSerializableObject.Factory FACTORY = new Factory();

		[Serializable]
		public class Factory : VallaraSerializableObject.Factory
		{
			/// <summary>
			/// Lets derived factories register under their own name and type instead of
			/// "EaiSerializableObject".
			/// </summary>
			protected Factory(String name, Type type)
				: base(name, type)
			{
			}

			internal Factory()
				: base("EaiSerializableObject", typeof(EaiSerializableObject))
			{
			}

			public override VallaraSerializableObject CreateObject(object parent)
			{
				return new EaiSerializableObject(parent);
			}

			/// <summary>
			/// This is a new virtual overload, not an override, so only callers holding this
			/// factory type reach it.
			/// </summary>
			public virtual VallaraSerializableObject CreateObject(object parent, VallaraMainManager mainManager)
			{
				return new EaiSerializableObject(parent,mainManager);
			}
		}
	}
}
