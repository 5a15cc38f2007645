/*
 * Three abstract model classes declare the stored shape of a signature, a signer and a
 * bank-to-signer link, and a static class holds the remote service endpoint settings. Each model
 * constructor builds its property descriptors with their value domains, then its indexes and
 * navigation expressions, sets the table name and finally calls an empty ConstructorUserCode. The
 * entities reach each other through string expressions: a signature finds its signer by
 * IdSignataire, a signer finds its links through the link's BySignataire index, and a link finds
 * both its signer and its bank. In each model the typed parameterless NewCollection depends on
 * that model's overriding NewCollection to build a list of the matching type.
 */
using System;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

namespace Eai.Services.BankEbics.Model.Bank
{
	#region --------------- BKE SIGNATURE ---------------

	[Serializable]
    public abstract class BkESignatureModel: Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel
    {
        public readonly VallaraProperty IdentifiantTransfertProperty;
        public readonly VallaraProperty FileSignatureProperty;
        public readonly VallaraProperty TypeProperty;
        public readonly VallaraProperty UserIDProperty;
        public readonly VallaraProperty SerialNumberProperty;
        public readonly VallaraProperty IssuerProperty;
        public readonly VallaraProperty IsSignWithRealCertificatProperty;
        public readonly VallaraProperty ChecksumProperty;
        public readonly VallaraProperty IdSignataireProperty;
        public readonly VallaraProperty SignataireProperty;
        public readonly VallaraProperty HistoriqueConnexionProperty;
        public readonly VallaraIndex SignatureTransfertIndex;
        /// <summary>
        /// The base constructor gets "Signature" as its fourth argument, and each model in this
        /// document passes its own such name. Every descriptor is created in this constructor, and
        /// the index and reference setup below uses the properties already built.
        /// </summary>
        protected BkESignatureModel(VallaraBaseWorld world, System.Type type, string name) : base(world, type, name, "Signature")
        {
            this.IdentifiantTransfertProperty = new VallaraProperty(this, "IdentifiantTransfert", VallaraGuid.NullableDomain);
            this.FileSignatureProperty = new VallaraProperty(this, "FileSignature", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.TypeProperty = new VallaraProperty(this, "Type", VallaraString.Domain.Make(10, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.UserIDProperty = new VallaraProperty(this, "UserID", VallaraString.Domain.Make(40, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.SerialNumberProperty = new VallaraProperty(this, "SerialNumber", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.IssuerProperty = new VallaraProperty(this, "Issuer", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.IsSignWithRealCertificatProperty = new VallaraProperty(this, "IsSignWithRealCertificat", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.None);
            // Checksum is the only text field here declared without flags, and it also takes the two
            // extra domain arguments. Every stored signature is expected to carry one, at most 255
            // characters.
            this.ChecksumProperty = new VallaraProperty(this, "Checksum", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            this.IdSignataireProperty = new VallaraProperty(this, "IdSignataire", VallaraGuid.NullableDomain);
            // The target type is named by a string inside the domain thunk, and the lookup
            // expression names the IdSignataire property declared just above. Renaming
            // BkESignataire or IdSignataire means updating these strings by hand, because nothing
            // checks them at compile time.
            this.SignataireProperty = new VallaraProperty(this, "Signataire", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkESignataire"), "BkESignataire.IdxPrimaryKey(IdSignataire)", VallaraProperty.Flags.None);
            // Unlike Signataire, this navigation uses the generic object domain rather than a
            // typed thunk. It looks up BkEHistoriqueConnexion by the same IdentifiantTransfert
            // value that the index below is built on.
            this.HistoriqueConnexionProperty = new VallaraProperty(this, "HistoriqueConnexion", VallaraBaseObject.DefaultDomain, "BkEHistoriqueConnexion.IdxPrimaryKey(IdentifiantTransfert)", VallaraProperty.Flags.None);
            // The index covers IdentifiantTransfert alone. Its first boolean is false, whereas
            // both signer indexes pass true in that position.
            this.SignatureTransfertIndex = new VallaraIndex(this, "SignatureTransfert", new VallaraProperty[] {this.IdentifiantTransfertProperty}, false, true, "", true);
            // Both Guid properties are declared as references to InstanceId on
            // IBkEEbicsTransactable. This is set only after the properties and the index exist.
            this.IdentifiantTransfertProperty.PropertyReferences = new VallaraPropertyThunk[] {new VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId")};
            this.IdSignataireProperty.PropertyReferences = new VallaraPropertyThunk[] {new VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId")};
            base.TableName = "BkESignature";
            // ConstructorUserCode has an empty body, so this last call currently adds nothing to
            // the model.
            this.ConstructorUserCode();
        }
        /// <summary>
        /// This overload casts the base collection to the typed list. It works only because the
        /// override below always builds a VallaraList of BkESignature.
        /// </summary>
        public VallaraList<BkESignature> NewCollection()
        {
            return ((VallaraList<BkESignature>)(base.NewCollection()));
        }
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            // All five arguments are passed on unchanged and in the same order; only the element
            // type is fixed here.
            return new VallaraList<BkESignature>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        protected override string GetDefaultRegistrationKey()
        {
            // The key is the full name of the concrete BkESignature class, not of this abstract
            // model class.
            return "Eai.Services.BankEbics.Model.Bank.BkESignature";
        }
        public override System.Resources.ResourceManager GetResourceManager()
        {
            // All three models in this document return the same BkEBankBaseStrings resource
            // manager.
            return Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings.ResourceManager;
        }
        private void ConstructorUserCode()
        {
        }
    }

	#endregion
}

namespace Eai.Services.BankEbics.Model.Main
{
	#region --------------- REMOTE SERVICE REGISTRATION ---------------

	/// <summary>
	/// The three values are static readonly, so they are read once when the type is first used.
	/// Configuration changes made after that point are not seen by this class.
	/// </summary>
	public static class BkERemoteServiceRegistration
	{
		/// <summary>
		/// The port is read from "Proxy.Server.Port", with 8102 passed as the fallback value. The
		/// host name is read the same way from "Proxy.Server.Hostname", with "localhost" as its
		/// fallback.
		/// </summary>
		public static readonly int DefaultPort = Sage.Common.Tools.Configuration.SctConfiguration.GetIntValue("Proxy.Server.Port", 8102);
		public static readonly string HostName = Sage.Common.Tools.Configuration.SctConfiguration.GetStringValue("Proxy.Server.Hostname", "localhost");
		/// <summary>
		/// The service name is a fixed string and, unlike the port and host, is not read from
		/// configuration.
		/// </summary>
		public static readonly string ServiceName = "Eai.Services.BankEbics";
	}


	#endregion
}

namespace Eai.Services.BankEbics.Model.Bank
{
	#region --------------- BKE SIGNATAIRE ---------------

	[Serializable]
    public abstract class BkESignataireModel: Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel
    {
        public readonly VallaraProperty LabelProperty;
        public readonly VallaraProperty SerialNumberCertProperty;
        public readonly VallaraProperty IsRealCertificatProperty;
        public readonly VallaraProperty UtilisateurProperty;
        public readonly VallaraProperty DateExpirationProperty;
        public readonly VallaraProperty OrganismeCertificateurProperty;
        public readonly VallaraProperty CertificatA005FileProperty;
        public readonly VallaraProperty LinkBanksProperty;
        public readonly VallaraProperty ReglesDeSignatureProperty;
        public readonly VallaraIndex SignataireBySerialNumberIndex;
        public readonly VallaraIndex SignataireNameIndex;
        /// <summary>
        /// The base constructor receives "Signataire" here. Property and index creation follows the
        /// same order as in the signature model.
        /// </summary>
        protected BkESignataireModel(VallaraBaseWorld world, System.Type type, string name) : base(world, type, name, "Signataire")
        {
            this.LabelProperty = new VallaraProperty(this, "Label", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.SerialNumberCertProperty = new VallaraProperty(this, "SerialNumberCert", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.IsRealCertificatProperty = new VallaraProperty(this, "IsRealCertificat", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.None);
            this.UtilisateurProperty = new VallaraProperty(this, "Utilisateur", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            // DateExpiration is the only field of a signer declared without flags, so every stored
            // signer must carry an expiration timestamp.
            this.DateExpirationProperty = new VallaraProperty(this, "DateExpiration", VallaraTimestamp.DefaultDomain);
            this.OrganismeCertificateurProperty = new VallaraProperty(this, "OrganismeCertificateur", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.CertificatA005FileProperty = new VallaraProperty(this, "CertificatA005File", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            // This expression reads link rows through the link model's BySignataire index, whose
            // key columns are TargetSignataireInstanceId first and then SourceBankEbicsInstanceId.
            // The signer's InstanceId fills the first position and the second is left as *, so the
            // result holds every bank linked to this signer. Reordering that index's columns would
            // break this lookup.
            this.LinkBanksProperty = new VallaraProperty(this, "LinkBanks", VallaraCollection.DefaultDomain, "BkEBankEbicsToSignataireLink.BySignataire(InstanceId,*)", VallaraProperty.Flags.None);
            // Signature rules are collected with the same pattern, through a BySignataire index on
            // BkERegleDeSignature, keyed first by this signer's InstanceId.
            this.ReglesDeSignatureProperty = new VallaraProperty(this, "ReglesDeSignature", VallaraCollection.DefaultDomain, "BkERegleDeSignature.BySignataire(InstanceId,*)", VallaraProperty.Flags.None);
            // Each of these two indexes covers a single property, SerialNumberCert and Utilisateur
            // respectively, and both use the same argument values (true, true, "", true).
            this.SignataireBySerialNumberIndex = new VallaraIndex(this, "SignataireBySerialNumber", new VallaraProperty[] {this.SerialNumberCertProperty}, true, true, "", true);
            this.SignataireNameIndex = new VallaraIndex(this, "SignataireName", new VallaraProperty[] {this.UtilisateurProperty}, true, true, "", true);
            base.TableName = "BkESignataire";
            this.ConstructorUserCode();
        }
        /// <summary>
        /// The cast succeeds because the override just below always builds a VallaraList of
        /// BkESignataire.
        /// </summary>
        public VallaraList<BkESignataire> NewCollection()
        {
            return ((VallaraList<BkESignataire>)(base.NewCollection()));
        }
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<BkESignataire>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        protected override string GetDefaultRegistrationKey()
        {
            return "Eai.Services.BankEbics.Model.Bank.BkESignataire";
        }
        public override System.Resources.ResourceManager GetResourceManager()
        {
            return Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings.ResourceManager;
        }
        private void ConstructorUserCode()
        {
        }
    }

	#endregion

	#region --------------- BKE BANK EBICS TO SIGNATAIRE LINK ---------------

	[Serializable]
    public abstract class BkEBankEbicsToSignataireLinkModel: Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel, IVallaraExtendedIndirectionFactory
    {
        public readonly VallaraProperty SourceBankEbicsInstanceIdProperty;
        public readonly VallaraProperty TargetSignataireInstanceIdProperty;
        public readonly VallaraProperty UserIDProperty;
        public readonly VallaraProperty StatusSignataireProperty;
        public readonly VallaraProperty OrderINIProperty;
        public readonly VallaraProperty OrderHIAProperty;
        public readonly VallaraProperty OrderHPBProperty;
        public readonly VallaraProperty OrderTransfertProperty;
        public readonly VallaraProperty ClefPrimaireProperty;
        public readonly VallaraProperty NomBanqueProperty;
        public readonly VallaraProperty CodeBanqueProperty;
        public readonly VallaraProperty LinkToSignataireProperty;
        public readonly VallaraProperty LinkToBankEbicsProperty;
        public readonly VallaraIndex BySignataireIndex;
        /// <summary>
        /// This class is the persistent description of the link between a bank and a signer. It
        /// also supplies both navigation directions through IVallaraExtendedIndirectionFactory.
        /// </summary>
        protected BkEBankEbicsToSignataireLinkModel(VallaraBaseWorld world, System.Type type, string name) : base(world, type, name, "BankEbicsToSignataireLink")
        {
            this.SourceBankEbicsInstanceIdProperty = new VallaraProperty(this, "SourceBankEbicsInstanceId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.None);
            this.TargetSignataireInstanceIdProperty = new VallaraProperty(this, "TargetSignataireInstanceId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.None);
            this.UserIDProperty = new VallaraProperty(this, "UserID", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            // The status domain is built from the BkEBankState C# enum, with false passed to
            // MakeDomain.
            this.StatusSignataireProperty = new VallaraProperty(this, "StatusSignataire", Valdera.Kernel.Domains.VallaraCSharpEnum.Domain.MakeDomain(typeof(BkEBankState), false), VallaraProperty.Flags.None);
            // OrderINI, OrderHIA, OrderHPB and OrderTransfert are each limited to 4 characters.
            this.OrderINIProperty = new VallaraProperty(this, "OrderINI", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.OrderHIAProperty = new VallaraProperty(this, "OrderHIA", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.OrderHPBProperty = new VallaraProperty(this, "OrderHPB", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.OrderTransfertProperty = new VallaraProperty(this, "OrderTransfert", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.ClefPrimaireProperty = new VallaraProperty(this, "ClefPrimaire", VallaraGuid.DefaultDomain, VallaraProperty.Flags.None);
            // Only three properties of the link, ClefPrimaire, NomBanque and CodeBanque, are
            // marked with SetIsResult, each one immediately after it is created.
            this.ClefPrimaireProperty.SetIsResult();
            this.NomBanqueProperty = new VallaraProperty(this, "NomBanque", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.NomBanqueProperty.SetIsResult();
            this.CodeBanqueProperty = new VallaraProperty(this, "CodeBanque", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.None);
            this.CodeBanqueProperty.SetIsResult();
            // Each navigation is resolved through the primary key of its target type.
            // LinkToSignataire uses TargetSignataireInstanceId and LinkToBankEbics uses
            // SourceBankEbicsInstanceId.
            this.LinkToSignataireProperty = new VallaraProperty(this, "LinkToSignataire", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkESignataire"), "BkESignataire.IdxPrimaryKey(TargetSignataireInstanceId)", VallaraProperty.Flags.None);
            this.LinkToBankEbicsProperty = new VallaraProperty(this, "LinkToBankEbics", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkEBankEbics"), "BkEBankEbics.IdxPrimaryKey(SourceBankEbicsInstanceId)", VallaraProperty.Flags.None);
            // Target comes first so that a signer's links can be found by its InstanceId alone, as
            // the LinkBanks expression on the signer model does.
            this.BySignataireIndex = new VallaraIndex(this, "BySignataire", new VallaraProperty[] {this.TargetSignataireInstanceIdProperty, this.SourceBankEbicsInstanceIdProperty}, true, true, "", true);
            // The secondary key covers the same two ids in the opposite order, bank first and then
            // signer.
            base.MakeSecondaryKey(new VallaraProperty[] {this.SourceBankEbicsInstanceIdProperty, this.TargetSignataireInstanceIdProperty}, true);
            base.TableName = "BkEBankEbicsToSignataireLink";
            this.ConstructorUserCode();
        }
        /// <summary>
        /// With reverse false the method returns the navigation to the signer; with reverse true it
        /// returns the navigation to the bank.
        /// </summary>
        public VallaraProperty GetIndirectionProperty(bool reverse)
        {
            if ((reverse == false))
            {
                return this.LinkToSignataireProperty;
            }
            return this.LinkToBankEbicsProperty;
        }
        /// <summary>
        /// The test here is written as reverse == true, which swaps the branch order relative to
        /// the method above. The results still pair up correctly: false gives
        /// TargetSignataireInstanceId, the key behind LinkToSignataire, and true gives
        /// SourceBankEbicsInstanceId, the key behind LinkToBankEbics.
        /// </summary>
        public VallaraProperty[] GetIndirectionPKProperties(bool reverse)
        {
            if ((reverse == true))
            {
                return new VallaraProperty[] {this.SourceBankEbicsInstanceIdProperty};
            }
            return new VallaraProperty[] {this.TargetSignataireInstanceIdProperty};
        }
        public VallaraList<BkEBankEbicsToSignataireLink> NewCollection()
        {
            // The cast depends on the override below always building a VallaraList of
            // BkEBankEbicsToSignataireLink.
            return ((VallaraList<BkEBankEbicsToSignataireLink>)(base.NewCollection()));
        }
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<BkEBankEbicsToSignataireLink>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        protected override string GetDefaultRegistrationKey()
        {
            // As in the other two models, the key is the full name of the concrete class rather
            // than of this model.
            return "Eai.Services.BankEbics.Model.Bank.BkEBankEbicsToSignataireLink";
        }
        public override System.Resources.ResourceManager GetResourceManager()
        {
            return Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings.ResourceManager;
        }
        private void ConstructorUserCode()
        {
        }
    }

	#endregion
}
