/*
 * Describes a bank service record to the Vallara metadata layer: the constructor declares stored
 * fields, result fields, fields computed from lookup expressions into other entities, and four
 * indexes, then ties both Guid key fields to the transactable InstanceId. The base constructor
 * receives the class name "ServiceBank" and rows map to table BkEServiceBank. Collections made by
 * this model are always lists of BkEServiceBank, which the typed NewCollection wrapper relies on
 * when casting. Localized text comes from the shared bank resource table.
 */
using System;
using System.Resources;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;

namespace Eai.Services.BankEbics.Model.Bank
{
	[Serializable]
	public abstract class BkEServiceBankModel : Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel
	{
		public readonly VallaraProperty NomServiceProperty;
		public readonly VallaraProperty CheminFichierProperty;
		public readonly VallaraProperty ModeProperty;
		public readonly VallaraProperty TypeServiceProperty;
		public readonly VallaraProperty IdentifiantBanqueProperty;
		public readonly VallaraProperty TypeEbicsProperty;
		public readonly VallaraProperty TestProperty;
		public readonly VallaraProperty NomMdpProperty;
		public readonly VallaraProperty PrintAfterTransmisProperty;
		public readonly VallaraProperty InstanceIdTypeFichierProperty;
		public readonly VallaraProperty IsSupCRLFProperty;
		public readonly VallaraProperty ParamOptionH003EnableProperty;
		public readonly VallaraProperty IsEmptyFileProperty;
		public readonly VallaraProperty IsFileExistProperty;
		public readonly VallaraProperty NbSignaturesReelProperty;
		public readonly VallaraProperty AddCrLFProperty;
		public readonly VallaraProperty AddCrLfCFonbProperty;
		public readonly VallaraProperty SessionServiceProperty;
		public readonly VallaraProperty TypeFichierProperty;
		public readonly VallaraProperty ParamOptionH003Property;
		public readonly VallaraProperty ReglesDeSignatureProperty;
		public readonly VallaraProperty BankEbicsProperty;
		public readonly VallaraIndex LienBanqueIndex;
		public readonly VallaraIndex ServiceByTypeIndex;
		public readonly VallaraIndex ServiceByFileIndex;
		public readonly VallaraIndex IdxTypeFichierIndex;

		protected BkEServiceBankModel(VallaraBaseWorld world, Type type, string name) : 
				base(world, type, name, "ServiceBank")
		{
			NomServiceProperty = new VallaraProperty(this, "NomService", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct), VallaraProperty.Flags.Mandatory);
			CheminFichierProperty = new VallaraProperty(this, "CheminFichier", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct), VallaraProperty.Flags.Mandatory);
			// Mode accepts only values of the BkETypeSens enum.
			ModeProperty = new VallaraProperty(this, "Mode", VallaraCSharpEnum.Domain.MakeDomain(typeof(BkETypeSens), false), VallaraProperty.Flags.Mandatory);
			// TypeService carries no Mandatory flag and passes two extra arguments to its string
			// domain, unlike the mandatory string fields above.
			TypeServiceProperty = new VallaraProperty(this, "TypeService", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct, false, true));
			IdentifiantBanqueProperty = new VallaraProperty(this, "IdentifiantBanque", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);
			// TypeEbics uses CmpNone instead of the case-blind comparison used by the other string
			// fields.
			TypeEbicsProperty = new VallaraProperty(this, "TypeEbics", VallaraString.Domain.Make(50, VallaraString.Domain.CmpEnum.CmpNone, VallaraString.Domain.CharConstraintEnum.NoPunct), VallaraProperty.Flags.Mandatory);
			TestProperty = new VallaraProperty(this, "Test", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			NomMdpProperty = new VallaraProperty(this, "NomMdp", VallaraString.Domain.Make(20, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct, false, true));
			PrintAfterTransmisProperty = new VallaraProperty(this, "PrintAfterTransmis", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			// Nullable Guid with no Mandatory flag, so a service can exist without a file type;
			// TypeFichier and the IdxTypeFichier index both use this value as their key.
			InstanceIdTypeFichierProperty = new VallaraProperty(this, "InstanceIdTypeFichier", VallaraGuid.NullableDomain);	
			IsSupCRLFProperty = new VallaraProperty(this, "IsSupCRLF", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			ParamOptionH003EnableProperty = new VallaraProperty(this, "ParamOptionH003Enable", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IsEmptyFileProperty = new VallaraProperty(this, "IsEmptyFile", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.None);
			// Declared with Flags.None and then marked by SetIsResult; IsFileExist and
			// NbSignaturesReel follow the same two-step pattern.
			IsEmptyFileProperty.SetIsResult();
			IsFileExistProperty = new VallaraProperty(this, "IsFileExist", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.None);
			IsFileExistProperty.SetIsResult();
			NbSignaturesReelProperty = new VallaraProperty(this, "NbSignaturesReel", VallaraInteger.Int32Domain, VallaraProperty.Flags.None);
			NbSignaturesReelProperty.SetIsResult();
			AddCrLFProperty = new VallaraProperty(this, "AddCrLF", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			AddCrLfCFonbProperty = new VallaraProperty(this, "AddCrLfCFonb", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			// The string is a lookup expression: it selects BkESessionService rows through an
			// index keyed by this record's InstanceId.
			SessionServiceProperty = new VallaraProperty(this, "SessionService", VallaraCollection.DefaultDomain, "BkESessionService.GetByIndexSessionServiceService(InstanceId)", VallaraProperty.Flags.None);
			// The domain is given as a thunk naming the BkETypeFichier type, and the value is
			// found by that type's primary key using InstanceIdTypeFichier.
			TypeFichierProperty = new VallaraProperty(this, "TypeFichier", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkETypeFichier"), "BkETypeFichier.IdxPrimaryKey(InstanceIdTypeFichier)", VallaraProperty.Flags.None);
			ParamOptionH003Property = new VallaraProperty(this, "ParamOptionH003", VallaraCollection.DefaultDomain, "BkEParamOptionH003.ParamH003VersService(InstanceId)", VallaraProperty.Flags.None);
			// The expression passes this record's InstanceId as the first of three key arguments,
			// with * in the other two.
			ReglesDeSignatureProperty = new VallaraProperty(this, "ReglesDeSignature", VallaraCollection.DefaultDomain, "BkERegleDeSignature.IdxSecondaryKey(InstanceId,*,*)", VallaraProperty.Flags.None);
			// Unlike the other lookup properties this one is Mandatory; it resolves the owning
			// bank through IdentifiantBanque.
			BankEbicsProperty = new VallaraProperty(this, "BankEbics", VallaraBaseObject.DefaultDomain, "BkEBankEbics.IdxPrimaryKey(IdentifiantBanque)", VallaraProperty.Flags.Mandatory);
			LienBanqueIndex = new VallaraIndex(this, "LienBanque", new VallaraProperty[] {IdentifiantBanqueProperty}, false, true, "", true);
			// Although named ServiceByType, this index is keyed on NomMdp.
			ServiceByTypeIndex = new VallaraIndex(this, "ServiceByType", new VallaraProperty[] {NomMdpProperty}, false, true, "", true);
			ServiceByFileIndex = new VallaraIndex(this, "ServiceByFile", new VallaraProperty[] {CheminFichierProperty}, false, true, "", true);
			// Its fourth argument is false, unlike the other three indexes, which pass true there.
			IdxTypeFichierIndex = new VallaraIndex(this, "IdxTypeFichier", new VallaraProperty[] {InstanceIdTypeFichierProperty}, false, false, "", true);
			// Both foreign-key Guids reference InstanceId on the IBkEEbicsTransactable interface
			// rather than a specific entity; these assignments must follow the property
			// constructions above, which create the objects they modify.
			IdentifiantBanqueProperty.PropertyReferences = new VallaraPropertyThunk[]{new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId")};
			InstanceIdTypeFichierProperty.PropertyReferences = new VallaraPropertyThunk[]{new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId")};
			TableName = "BkEServiceBank";
			// Empty hook run after every property, index, reference and the table name are set.
			ConstructorUserCode();
		}

		/// <summary>
		/// Typed wrapper; the cast holds because the override below always builds a VallaraList of
		/// BkEServiceBank.
		/// </summary>
		public new VallaraList<BkEServiceBank> NewCollection()
		{
			return (VallaraList<BkEServiceBank>)base.NewCollection();
		}

		/// <summary>
		/// Whatever contents, sorting or restrictions are passed, the result is a VallaraList of
		/// BkEServiceBank built with the same arguments.
		/// </summary>
		public override Valdera.Kernel.Collections.VallaraCollection NewCollection(object[] contents, Valdera.Kernel.Expressions.VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new VallaraList<BkEServiceBank>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		/// <summary>
		/// Key is the concrete entity's full type name, which differs from this abstract model's
		/// name.
		/// </summary>
		protected override string GetDefaultRegistrationKey()
		{
			return "Eai.Services.BankEbics.Model.Bank.BkEServiceBank";
		}
		
		#region Resource management

		/// <summary>
		/// Resources come from the shared base string table, the same one the certificate model
		/// uses.
		/// </summary>
		public override ResourceManager GetResourceManager()
		{
			return BkEBankBaseStrings.ResourceManager;
		}
		#endregion
			
		private void ConstructorUserCode()
		{
		}
	}
}
