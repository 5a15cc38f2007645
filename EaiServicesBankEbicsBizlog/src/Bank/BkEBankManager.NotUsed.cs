using System;
using System.Collections;
using Sage.X509;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Services.BankEbics.Model.Bank;

namespace Eai.Services.BankEbics.Bizlog.Bank
{
	/// <summary>
	/// The members of the bank manager's contract that this program does not use: certificates and
	/// their stores, signatories, signatures, signing rules, backups, file types, H003 options, bank
	/// views, key renewal, downloads.
	/// </summary>
	public sealed partial class BkEBankManager
	{
		/// <summary>
		/// Builds the exception instead of throwing it, so each member below says "throw
		/// _notUsed(...)". Because the throw sits in the member itself, the compiler accepts the
		/// value-returning members without a return statement, and the stack trace's top frame is
		/// the member that was called. The helper is static and holds no state, so any thread may
		/// call it.
		/// </summary>
		private static NotSupportedException _notUsed(string member)
		{
			// The message is "IBkEBankManager." plus the given name, for example
			// "IBkEBankManager.GetSignature is not used by this program". NotSupportedException
			// and NotImplementedException are unrelated types under SystemException, so a catch
			// block for only one of them does not catch the other.
			return new NotSupportedException("IBkEBankManager." + member + " is not used by this program");
		}

		/// <summary>
		/// Reading either property throws. Code that reads every public property of this object
		/// through reflection gets a TargetInvocationException wrapping the NotSupportedException,
		/// and a debugger shows the exception in place of a value.
		/// </summary>
		public IBkETransmission Transmission { get { throw _notUsed("Transmission"); } }
		public BkEBanckConfiguration BanckConfiguration { get { throw _notUsed("BanckConfiguration"); } }

		/// <summary>
		/// Every member from here on throws before looking at its arguments. Null, empty or
		/// out-of-range values all give the same NotSupportedException, never an ArgumentException,
		/// and no call creates, changes or deletes anything.
		/// </summary>
		public BkECertificatX509 CreateCertificatX509(BkEBankEbics bank, string idCertificat, VallaraDate expireDate, string issuer, VallaraDate notBeforeDate, BkETypeCertificat role, string store, string serialNumber) { throw _notUsed("CreateCertificatX509"); }
		public void ChangeBankVisuelExpandByLabel(string label, bool state) { throw _notUsed("ChangeBankVisuelExpandByLabel"); }
		public BkETypeFichier CreateTypeFichierByCodeBy(string nomEbics, string codeBic, string libelle) { throw _notUsed("CreateTypeFichierByCodeBy"); }
		/// <summary>
		/// The two-argument DeleteSauvegarde further down passes the same name, so both overloads
		/// give the same message.
		/// </summary>
		public bool DeleteSauvegarde(BkESauvegarde save) { throw _notUsed("DeleteSauvegarde"); }
		public BkEParamOptionH003 CreateParamOptionH003Bank(BkEBankEbics bank, string nomSession, BkETypeParamOptionH003Valeur type, string valeur, int ordre) { throw _notUsed("CreateParamOptionH003Bank"); }
		public BkEParamOptionH003 CreateParamOptionH003Service(BkEServiceBank serviceEbics, string nomSession, BkETypeParamOptionH003Valeur type, string valeur, int ordre) { throw _notUsed("CreateParamOptionH003Service"); }
		public bool DeleteParamOptionH003( BkEParamOptionH003 parametre ) { throw _notUsed("DeleteParamOptionH003"); }
		public void LoadTypeFichierFromXml(byte[] tab) { throw _notUsed("LoadTypeFichierFromXml"); }
		public BkESignature CreateSignature(BkEHistoriqueConnexion historique, string uerId, string fileName, string type, string issuer, string serialNumber, bool IsRealCertificat, string checksum, BkESignataire signataire) { throw _notUsed("CreateSignature"); }
		public bool DeleteSignature(BkESignature signature) { throw _notUsed("DeleteSignature"); }
		public IBkCertificatValue GetCertificat(string serialNumber, string store) { throw _notUsed("GetCertificat"); }
		public BkCertificatValueValueCollection GetAllCertificatFromStore(BkCertificatValueValueCollection certificates, string store, bool withPrivateKey) { throw _notUsed("GetAllCertificatFromStore"); }
		public IBkCertificatValue CreateX509CertificatFromBinary(byte[] certificat, string store) { throw _notUsed("CreateX509CertificatFromBinary"); }
		/// <summary>
		/// The method throws before writing returnLabel, so a variable the caller passes by ref
		/// keeps the value it had before the call.
		/// </summary>
		public bool ImplementEbicsContextChangeKey(BkEBankEbics bank, IBkCertificatValue certValueA, IBkCertificatValue certValueE, IBkCertificatValue certValueX, ref string returnLabel) { throw _notUsed("ImplementEbicsContextChangeKey"); }
		public bool ReceiveEbicsOrder(BkEBankEbics bank, string orderType, string file, string typeFile, DateTime debut, DateTime fin) { throw _notUsed("ReceiveEbicsOrder"); }
		public bool FindCustomerDataFromBank(BkEBankEbics bank, string type, string fileName) { throw _notUsed("FindCustomerDataFromBank"); }
		public bool CheckCertificatName(string name) { throw _notUsed("CheckCertificatName"); }
		/// <summary>
		/// As with returnLabel above, erreur is never assigned, so it stays as the caller set it.
		/// </summary>
		public IBkCertificatValue CreateAndRecordCertificat(string nom, string organisation, CertificateUsage usage, ref string erreur) { throw _notUsed("CreateAndRecordCertificat"); }
		public bool CreateSauvegarde(BkEHistoriqueConnexion historique) { throw _notUsed("CreateSauvegarde"); }
		public BkESignataire CreateSignataire(string NomUtilisateur, string CN, string SN, string Expire, string OrganismeCertificateur, string certificatFile) { throw _notUsed("CreateSignataire"); }
		public BkEBankEbicsToSignataireLink CreateBankSignataire(BkEBankEbics bank, BkESignataire signataire, string UserID, BkEBankState state, string orderINI, string orderHIA, string orderHPB, string orderTransfert, BkECertificatX509 certX002, BkECertificatX509 certE002) { throw _notUsed("CreateBankSignataire"); }
		public void DeleteBankSignataire(BkEBankEbicsToSignataireLink lien) { throw _notUsed("DeleteBankSignataire"); }
		public void DeleteSignataire(BkESignataire signature) { throw _notUsed("DeleteSignataire"); }
		/// <summary>
		/// labelErreur is likewise never written before the exception.
		/// </summary>
		public bool ImplementEbicsContextInitialisationSignataire(BkEBankEbicsToSignataireLink bankSignataire, byte[] pkcs7, ref string labelErreur) { throw _notUsed("ImplementEbicsContextInitialisationSignataire"); }
		public BkERegleDeSignature CreateServiceSignataire(BkESignataire signataire, BkEServiceBank serviceBank) { throw _notUsed("CreateServiceSignataire"); }
		public void DeleteServiceSignataire(BkERegleDeSignature signataire) { throw _notUsed("DeleteServiceSignataire"); }
		/// <summary>
		/// The overload taking a PrinoraQueryContext behaves the same; the context is never read,
		/// so a null context raises this exception and no other.
		/// </summary>
		public VallaraList<BkECertificatX509> GetAllCertificatX509s() { throw _notUsed("GetAllCertificatX509s"); }
		public VallaraList<BkECertificatX509> GetAllCertificatX509s(PrinoraQueryContext queryContext) { throw _notUsed("GetAllCertificatX509s"); }
		public BkECertificatX509 GetCertificatX509(System.Guid instanceId) { throw _notUsed("GetCertificatX509"); }
		public VallaraList<BkECertificatX509> GetCertificatX509s(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetCertificatX509s"); }
		public VallaraList<BkECertificatX509> GetCertificatX509s(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetCertificatX509s"); }
		public bool DeleteCertificatX509(BkECertificatX509 certificatX509, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteCertificatX509"); }
		public BkECertificatX509 GetCertificatX509ByrelationBank(System.Guid instanceId, System.Guid idBank) { throw _notUsed("GetCertificatX509ByrelationBank"); }
		public VallaraList<BkETypeFichier> GetAllTypeFichiers() { throw _notUsed("GetAllTypeFichiers"); }
		public VallaraList<BkETypeFichier> GetAllTypeFichiers(PrinoraQueryContext queryContext) { throw _notUsed("GetAllTypeFichiers"); }
		public BkETypeFichier GetTypeFichier(System.Guid instanceId) { throw _notUsed("GetTypeFichier"); }
		public VallaraList<BkETypeFichier> GetTypeFichiers(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetTypeFichiers"); }
		public VallaraList<BkETypeFichier> GetTypeFichiers(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetTypeFichiers"); }
		public bool DeleteTypeFichier(BkETypeFichier typeFichier, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteTypeFichier"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByTypeByCodeBic(string codeBic) { throw _notUsed("GetTypeFichierByTypeByCodeBic"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByTypeByCodeBic(PrinoraQueryContext queryContext, string codeBic) { throw _notUsed("GetTypeFichierByTypeByCodeBic"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByLabelEbics(string labelEbics) { throw _notUsed("GetTypeFichierByLabelEbics"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByLabelEbics(PrinoraQueryContext queryContext, string labelEbics) { throw _notUsed("GetTypeFichierByLabelEbics"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByLabelCFonb(string labelCFonb) { throw _notUsed("GetTypeFichierByLabelCFonb"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByLabelCFonb(PrinoraQueryContext queryContext, string labelCFonb) { throw _notUsed("GetTypeFichierByLabelCFonb"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByTypeEbicsCFonbBic(string codeBic, string labelEbics, string labelCFonb) { throw _notUsed("GetTypeFichierByTypeEbicsCFonbBic"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByTypeEbicsCFonbBic(PrinoraQueryContext queryContext, string codeBic, string labelEbics, string labelCFonb) { throw _notUsed("GetTypeFichierByTypeEbicsCFonbBic"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByTypeFichierParNorme(BkENormeTypeFichierEnum typeNorme) { throw _notUsed("GetTypeFichierByTypeFichierParNorme"); }
		public VallaraList<BkETypeFichier> GetTypeFichierByTypeFichierParNorme(PrinoraQueryContext queryContext, BkENormeTypeFichierEnum typeNorme) { throw _notUsed("GetTypeFichierByTypeFichierParNorme"); }
		public VallaraList<BkEBankVisuel> GetAllBankVisuels() { throw _notUsed("GetAllBankVisuels"); }
		public VallaraList<BkEBankVisuel> GetAllBankVisuels(PrinoraQueryContext queryContext) { throw _notUsed("GetAllBankVisuels"); }
		public BkEBankVisuel GetBankVisuel(System.Guid instanceId) { throw _notUsed("GetBankVisuel"); }
		public VallaraList<BkEBankVisuel> GetBankVisuels(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetBankVisuels"); }
		public VallaraList<BkEBankVisuel> GetBankVisuels(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetBankVisuels"); }
		public bool DeleteBankVisuel(BkEBankVisuel bankVisuel, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteBankVisuel"); }
		public VallaraList<BkESauvegarde> GetAllSauvegardes() { throw _notUsed("GetAllSauvegardes"); }
		public VallaraList<BkESauvegarde> GetAllSauvegardes(PrinoraQueryContext queryContext) { throw _notUsed("GetAllSauvegardes"); }
		public BkESauvegarde GetSauvegarde(System.Guid instanceId) { throw _notUsed("GetSauvegarde"); }
		public VallaraList<BkESauvegarde> GetSauvegardes(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetSauvegardes"); }
		public VallaraList<BkESauvegarde> GetSauvegardes(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetSauvegardes"); }
		public bool DeleteSauvegarde(BkESauvegarde sauvegarde, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteSauvegarde"); }
		public VallaraList<BkESauvegarde> GetAllSauvegardesByByDate() { throw _notUsed("GetAllSauvegardesByByDate"); }
		public VallaraList<BkESauvegarde> GetAllSauvegardesByByDate(PrinoraQueryContext queryContext) { throw _notUsed("GetAllSauvegardesByByDate"); }
		public VallaraList<BkEParamOptionH003> GetAllParamOptionH003s() { throw _notUsed("GetAllParamOptionH003s"); }
		public VallaraList<BkEParamOptionH003> GetAllParamOptionH003s(PrinoraQueryContext queryContext) { throw _notUsed("GetAllParamOptionH003s"); }
		public BkEParamOptionH003 GetParamOptionH003(System.Guid instanceId) { throw _notUsed("GetParamOptionH003"); }
		public VallaraList<BkEParamOptionH003> GetParamOptionH003s(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetParamOptionH003s"); }
		public VallaraList<BkEParamOptionH003> GetParamOptionH003s(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetParamOptionH003s"); }
		public bool DeleteParamOptionH003(BkEParamOptionH003 paramOptionH003, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteParamOptionH003"); }
		public VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersBank(System.Nullable<System.Guid> instanceIdExternBank) { throw _notUsed("GetParamOptionH003ByParamH003VersBank"); }
		public VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersBank(PrinoraQueryContext queryContext, System.Nullable<System.Guid> instanceIdExternBank) { throw _notUsed("GetParamOptionH003ByParamH003VersBank"); }
		public VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersService(System.Nullable<System.Guid> instanceIdExternService) { throw _notUsed("GetParamOptionH003ByParamH003VersService"); }
		public VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersService(PrinoraQueryContext queryContext, System.Nullable<System.Guid> instanceIdExternService) { throw _notUsed("GetParamOptionH003ByParamH003VersService"); }
		public VallaraList<BkESignature> GetAllSignatures() { throw _notUsed("GetAllSignatures"); }
		public VallaraList<BkESignature> GetAllSignatures(PrinoraQueryContext queryContext) { throw _notUsed("GetAllSignatures"); }
		public BkESignature GetSignature(System.Guid instanceId) { throw _notUsed("GetSignature"); }
		public VallaraList<BkESignature> GetSignatures(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetSignatures"); }
		public VallaraList<BkESignature> GetSignatures(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetSignatures"); }
		public bool DeleteSignature(BkESignature signature, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteSignature"); }
		public VallaraList<BkESignataire> GetAllSignataires() { throw _notUsed("GetAllSignataires"); }
		public VallaraList<BkESignataire> GetAllSignataires(PrinoraQueryContext queryContext) { throw _notUsed("GetAllSignataires"); }
		public BkESignataire GetSignataire(System.Guid instanceId) { throw _notUsed("GetSignataire"); }
		public VallaraList<BkESignataire> GetSignataires(string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetSignataires"); }
		public VallaraList<BkESignataire> GetSignataires(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy) { throw _notUsed("GetSignataires"); }
		public bool DeleteSignataire(BkESignataire signataire, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteSignataire"); }
		public BkESignataire GetSignataireBySignataireBySerialNumber(string serialNumberCert) { throw _notUsed("GetSignataireBySignataireBySerialNumber"); }
		public BkESignataire GetSignataireBySignataireName(string utilisateur) { throw _notUsed("GetSignataireBySignataireName"); }
		public BkEBankEbicsToSignataireLink GetBankEbicsToSignataireLink(System.Guid instanceId) { throw _notUsed("GetBankEbicsToSignataireLink"); }
		public VallaraList<BkEBankEbicsToSignataireLink> GetAllBankEbicsToSignataireLinks() { throw _notUsed("GetAllBankEbicsToSignataireLinks"); }
		public VallaraList<BkEBankEbicsToSignataireLink> GetAllBankEbicsToSignataireLinks(PrinoraQueryContext queryContext) { throw _notUsed("GetAllBankEbicsToSignataireLinks"); }
		public VallaraList<BkERegleDeSignature> GetAllRegleDeSignatures() { throw _notUsed("GetAllRegleDeSignatures"); }
		public VallaraList<BkERegleDeSignature> GetAllRegleDeSignatures(PrinoraQueryContext queryContext) { throw _notUsed("GetAllRegleDeSignatures"); }
		public BkERegleDeSignature GetRegleDeSignature(System.Guid instanceId) { throw _notUsed("GetRegleDeSignature"); }
		public bool DeleteRegleDeSignature(BkERegleDeSignature regleDeSignature, VallaraErrorContainer errorContainer) { throw _notUsed("DeleteRegleDeSignature"); }
		/// <summary>
		/// The names are string literals, so renaming a member without editing its string leaves
		/// the old name in the message. This parameterless overload reports "CreateCertificatX509",
		/// the same name as the eight-argument overload above, so only the stack trace tells the
		/// two apart.
		/// </summary>
		public BkECertificatX509 CreateCertificatX509() { throw _notUsed("CreateCertificatX509"); }
		public BkETypeFichier CreateTypeFichier() { throw _notUsed("CreateTypeFichier"); }
		public BkEBankVisuel CreateBankVisuel() { throw _notUsed("CreateBankVisuel"); }
		public BkESauvegarde CreateSauvegarde() { throw _notUsed("CreateSauvegarde"); }
		public BkEBanckConfiguration CreateBanckConfiguration() { throw _notUsed("CreateBanckConfiguration"); }
		public BkEParamOptionH003 CreateParamOptionH003() { throw _notUsed("CreateParamOptionH003"); }
		public BkESignature CreateSignature() { throw _notUsed("CreateSignature"); }
		public BkESignataire CreateSignataire() { throw _notUsed("CreateSignataire"); }
		public BkEBankEbicsToSignataireLink CreateBankEbicsToSignataireLink() { throw _notUsed("CreateBankEbicsToSignataireLink"); }
		public BkERegleDeSignature CreateRegleDeSignature() { throw _notUsed("CreateRegleDeSignature"); }
	}
}
