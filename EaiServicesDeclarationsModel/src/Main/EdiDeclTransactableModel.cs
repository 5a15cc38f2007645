/*
 * Provides the shared base for declaration models. It records the external name and gives each
 * derived model a mandatory, read-only Guid InstanceId, which is the only property in its primary
 * key, with UseGuidAsPK set. Derived constructors run after this one, so their properties are
 * added on top of InstanceId.
 */
using System;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Services.Declarations.Model.Main;

// END of uniQtine using directives section.
namespace Eai.Services.Declarations.Model.Main {
	// ---------------------------------------------------------------- BEGIN
	[Serializable]
	public abstract class EdiDeclTransactableModel : VallaraBaseObject.Factory {
		// -----------------------------------------------------------------
		public readonly VallaraProperty InstanceIdProperty ;

		// *********************************************************************
		protected EdiDeclTransactableModel(VallaraBaseWorld world, Type type, string name, string externalName) : base(world, type, name) {
			// Set before any property is created.
			ExternalName = externalName ;

			InstanceIdProperty = new VallaraProperty(this, "InstanceId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.ReadOnly) ; // END new VallaraProperty;
			// IdxPrimaryKey lists InstanceId alone.
			MakePrimaryKey("IdxPrimaryKey", new[] {InstanceIdProperty}, "") ;
			UseGuidAsPK = true;

			ConstructorUserCode () ;
		}

		private void ConstructorUserCode () {
		}
	}
}
// END of class EdiDeclTransactableModel
