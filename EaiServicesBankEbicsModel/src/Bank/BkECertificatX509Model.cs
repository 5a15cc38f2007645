/*
 * Describes a certificate record to the Vallara metadata layer: the constructor turns each field
 * into a VallaraProperty with a domain and flags, adds one index over instance id and bank id, and
 * names the storage table. The base constructor receives the class name "CertificatX509".
 * Collection creation is overridden so every list made by this model is typed for
 * BkECertificatX509, which the typed NewCollection wrapper relies on. Localized text comes from
 * the shared bank string table.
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
	public abstract class BkECertificatX509Model : Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel
	{
		public readonly VallaraProperty StoreProperty;
		public readonly VallaraProperty IssuerProperty;
		public readonly VallaraProperty ExpireDateProperty;
		public readonly VallaraProperty NotBeforeDateProperty;
		public readonly VallaraProperty IdProperty;
		public readonly VallaraProperty RoleProperty;
		public readonly VallaraProperty IdBankProperty;
		public readonly VallaraProperty SerialNumberProperty;
		public readonly VallaraProperty IsAccesPrivateKeyProperty;
		public readonly VallaraIndex RelationBankIndex;

		protected BkECertificatX509Model(VallaraBaseWorld world, Type type, string name) : 
				base(world, type, name, "CertificatX509")
		{
			// String domains take a maximum length, a comparison mode and a character constraint;
			// Store allows 255 characters and compares case-blind, so two values differing only in
			// letter case compare equal.
			StoreProperty = new VallaraProperty(this, "Store", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct), VallaraProperty.Flags.Mandatory);
			IssuerProperty = new VallaraProperty(this, "Issuer", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
			ExpireDateProperty = new VallaraProperty(this, "ExpireDate", VallaraDate.DefaultDomain, VallaraProperty.Flags.Mandatory);
			NotBeforeDateProperty = new VallaraProperty(this, "NotBeforeDate", VallaraDate.DefaultDomain, VallaraProperty.Flags.Mandatory);
			IdProperty = new VallaraProperty(this, "Id", VallaraString.Domain.Make(20, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct), VallaraProperty.Flags.Mandatory);
			// Role accepts only values of the BkETypeCertificat enum.
			RoleProperty = new VallaraProperty(this, "Role", VallaraCSharpEnum.Domain.MakeDomain(typeof(BkETypeCertificat), false), VallaraProperty.Flags.Mandatory);
			// IdBank is a Guid and forms the second key part of the RelationBank index.
			IdBankProperty = new VallaraProperty(this, "IdBank", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);
			SerialNumberProperty = new VallaraProperty(this, "SerialNumber", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseBlindCompare, VallaraString.Domain.CharConstraintEnum.NoPunct), VallaraProperty.Flags.Mandatory);
			IsAccesPrivateKeyProperty = new VallaraProperty(this, "IsAccesPrivateKey", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
			// InstanceIdProperty is declared by the base model, and C# runs the base constructor
			// first, so it already exists when the index is built here.
			RelationBankIndex = new VallaraIndex(this, "RelationBank", new VallaraProperty[] {InstanceIdProperty, IdBankProperty}, true, true, "", true);
			TableName = "BkECertificatX509";
			// Empty hook called last, so any code placed in it sees every property, the index and
			// the table name already set.
			ConstructorUserCode();
		}

		/// <summary>
		/// Typed wrapper; the cast relies on the override below returning a VallaraList of
		/// BkECertificatX509.
		/// </summary>
		public new VallaraList<BkECertificatX509> NewCollection()
		{
			return (VallaraList<BkECertificatX509>)base.NewCollection();
		}

		/// <summary>
		/// Contents, sort expressions, sort bits, restricting values and the read-only flag are
		/// passed through unchanged; only the element type is fixed here.
		/// </summary>
		public override Valdera.Kernel.Collections.VallaraCollection NewCollection(object[] contents, Valdera.Kernel.Expressions.VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			return new VallaraList<BkECertificatX509>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		/// <summary>
		/// The key is the full name of the concrete entity class, not of this abstract model.
		/// </summary>
		protected override string GetDefaultRegistrationKey()
		{
			return "Eai.Services.BankEbics.Model.Bank.BkECertificatX509";
		}
		
		#region Resource management

		/// <summary>
		/// Shares the base string table's ResourceManager instead of holding one per model.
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
