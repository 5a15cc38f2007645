/*
 * Describes the stored shape of an authorization record for the Vallara kernel. Each readonly
 * field holds one property definition that the constructor creates with its domain, length and
 * flags. These sit on top of the Guid InstanceId key inherited from EdiDeclTransactableModel. The
 * constructor must create SBMIdProperty before AuthDeclIndex and the secondary key, because both
 * are built from it. The collection overrides produce lists typed as
 * VallaraList<EdiAuthorization>, and the remaining overrides supply the registration key and the
 * resource manager for localized strings.
 */
using System;

using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;

// END of uniQtine using directives section.
namespace Eai.Services.Declarations.Model.Declaration {
	// ---------------------------------------------------------------- BEGIN
	[Serializable]
	public abstract class EdiAuthorizationModel : EdiDeclTransactableModel {
		// -----------------------------------------------------------------
		public readonly VallaraProperty SBMIdProperty ;
		public readonly VallaraProperty DeclarationStampProperty ;
		public readonly VallaraProperty PortalLoginProperty ;
		public readonly VallaraProperty PortalNameProperty ;
		public readonly VallaraProperty MD5KeyProperty ;
		public readonly VallaraProperty AuthenticationMethodProperty ;
		public readonly VallaraProperty OperationKeyProperty ;
		public readonly VallaraProperty SeedProperty ;
		public readonly VallaraProperty DeclarationUrlProperty ;
		public readonly VallaraProperty TrackingUrlProperty ;
		public readonly VallaraProperty DeclarationSBMIdProperty ;
		public readonly VallaraProperty CustomerCodeProperty ;
		public readonly VallaraProperty PseudoProperty ;

		/// <summary>
		/// Built over SBMId alone, after that property has been created.
		/// </summary>
		public readonly VallaraIndex AuthDeclIndex ;

		private void ConstructorUserCode () {
		}

		// *********************************************************************
		protected EdiAuthorizationModel(VallaraBaseWorld world, Type type, string name) : base(world, type, name, "Authorization") {
			// SBMId is the only property here given a DefaultValue; it is not flagged Mandatory,
			// yet it is the sole key property of the index and secondary key below.
			SBMIdProperty = new VallaraProperty(this, "SBMId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true)) { DefaultValue = (Guid.Empty).ToString() } ; // END new VallaraProperty;
			DeclarationStampProperty = new VallaraProperty(this, "DeclarationStamp", VallaraTimestamp.DefaultDomain) ; // END new VallaraProperty;
			// Several properties are mandatory besides the inherited InstanceId; the declared
			// primary key index lists only InstanceId.
			PortalLoginProperty = new VallaraProperty(this, "PortalLogin", VallaraString.Domain.Make(80), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			// PortalName, TrackingUrl, CustomerCode and Pseudo share SBMId's case-insensitive
			// domain arguments and none of them is mandatory, unlike the single-argument domains
			// around them.
			PortalNameProperty = new VallaraProperty(this, "PortalName", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true)) ; // END new VallaraProperty;
			MD5KeyProperty = new VallaraProperty(this, "MD5Key", VallaraString.Domain.Make(150), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			// The domain comes from the protocol's AuthenticationMethod type rather than from a
			// string length.
			AuthenticationMethodProperty = new VallaraProperty(this, "AuthenticationMethod", VallaraDomain.ForType(typeof(Eai.Services.Declarations.Protocol.AuthenticationMethod)), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			OperationKeyProperty = new VallaraProperty(this, "OperationKey", VallaraString.Domain.Make(80), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			SeedProperty = new VallaraProperty(this, "Seed", VallaraString.Domain.Make(150), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			DeclarationUrlProperty = new VallaraProperty(this, "DeclarationUrl", VallaraString.Domain.Make(250), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			TrackingUrlProperty = new VallaraProperty(this, "TrackingUrl", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true)) ; // END new VallaraProperty;
			DeclarationSBMIdProperty = new VallaraProperty(this, "DeclarationSBMId", VallaraString.Domain.Make(64), VallaraProperty.Flags.Mandatory) ; // END new VallaraProperty;
			CustomerCodeProperty = new VallaraProperty(this, "CustomerCode", VallaraString.Domain.Make(50, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true)) ; // END new VallaraProperty;
			PseudoProperty = new VallaraProperty(this, "Pseudo", VallaraString.Domain.Make(50, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true)) ; // END new VallaraProperty;

			// Both this index and the secondary key cover only SBMIdProperty, so that property
			// must already be assigned when these lines run.
			AuthDeclIndex = new VallaraIndex(this, "AuthDecl", new[] {SBMIdProperty}, true, true, "", true) ; // END new VallaraIndex;
			MakeSecondaryKey(new[] {SBMIdProperty}, true) ;

			// This table name differs from the external name passed to the base.
			TableName = "EdiAuthorization";

			ConstructorUserCode () ;
		}

		public VallaraList<EdiAuthorization> NewCollection () {
			// The double cast goes through object because the base returns a non-generic
			// collection; it holds only while the override below builds VallaraList<EdiAuthorization>.
			return (VallaraList<EdiAuthorization>)(object)base.NewCollection () ;
		}

		/// <summary>
		/// Every collection built for this factory is a VallaraList&lt;EdiAuthorization&gt;, with
		/// all arguments passed on unchanged and this model as owner; the typed NewCollection above
		/// relies on this.
		/// </summary>
		public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
			return new VallaraList<EdiAuthorization>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly) ;
		}

		/// <summary>
		/// A fixed literal, so renaming the class or namespace does not change the registration
		/// key.
		/// </summary>
		protected override string GetDefaultRegistrationKey() {
			return "Eai.Services.Declarations.Model.Declaration.EdiAuthorization" ;
		}

		/// <summary>
		/// Localized strings for these properties come from EdiDeclarationBaseStrings.
		/// </summary>
		public override System.Resources.ResourceManager GetResourceManager() {
			return EdiDeclarationBaseStrings.ResourceManager ;
		}
	}
}
// END of class EdiAuthorizationModel
