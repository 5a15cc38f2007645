/*
 * Provides the EDI form of VallaraSerializableObject together with a nested Factory. Its shared
 * FACTORY instance builds objects with or without a VallaraMainManager. Each constructor passes a
 * factory, parent and manager to the base class, and the forms without a manager argument pass
 * null.
 */
using Valdera.Kernel.Meta;

namespace Eai.Services.Declarations.Model.Main
{
[System.Serializable]
	public class EdiSerializableObject : VallaraSerializableObject
	{
		#region Constructor parameters
		[System.Serializable]
		public class Factory : VallaraSerializableObject.Factory
		{
			/// <summary>
			/// Protected so derived factories can pass their own name and type to the base factory.
			/// </summary>
			protected Factory( string name, System.Type type ) : base( name, type ) { }

			internal Factory() : base( "EdiSerializableObject", typeof( EdiSerializableObject )) { }

			override public VallaraSerializableObject CreateObject( object parent )
			{
				return new EdiSerializableObject( parent );
			}

			public virtual VallaraSerializableObject CreateObject( object parent, VallaraMainManager mainManager )
			{
				return new EdiSerializableObject( parent, mainManager );
			}
		}

		/// <summary>
		/// One shared factory, handed to the base by the internal constructors of this class.
		/// </summary>
		public static readonly Factory FACTORY=new Factory();
		#endregion // Constructor parameters

		#region Constructors
		protected EdiSerializableObject ( Factory factory, object parent, VallaraMainManager mainManager ) : base( factory, parent, mainManager ) {}
		protected EdiSerializableObject ( Factory factory, object parent ) : this ( factory, parent, null ) {}
		internal  EdiSerializableObject ( object parent, VallaraMainManager mainManager ) : base( FACTORY , parent, mainManager ) {}
		internal  EdiSerializableObject ( object parent ) : this ( parent, null ) {}
		#endregion // Constructors
	}
}
