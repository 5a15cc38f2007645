using System;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.DateTime;
using Eai.Services.BankEbics.Model.Bank;
using Sage.X509;

namespace Eai.Services.BankEbics.Model.Main
{
	public interface IBkERemoteService : VallaraRemoteService 
	{
		#region Méthodes pour les instances BankEbics

		/// <summary>
		/// type is a BkETypeCertificat, so one method serves every certificate role of a
		/// connection.
		/// </summary>
		VallaraRemoteKey BankEbicsUpdateBankEbicsCertificat(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey,
			BkETypeCertificat type, VallaraRemoteKey certificatKey);
				
		bool BankEbicsUpdateBankState(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey,
			BkEBankState status);

		/// <summary>
		/// The certificate keys and status travel together with the connection fields in a single
		/// call.
		/// </summary>
		VallaraRemoteKey BankEbicsUpdateBankData(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey,
			string codeBank, string contactBank, string hostID, string nom,
			string partnerID, string url, string userID, BkEBankState status,
			VallaraRemoteKey certifE002Key, VallaraRemoteKey certifX002Key, VallaraRemoteKey certifA005Key, VallaraRemoteKey certifBankE002Key,
			VallaraRemoteKey certifBankX002Key, string libelle, string countryCode);

		bool BankEbicsUpdateBankSignatureExterne(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey,
			bool useSecurite, string fileName);

		/// <summary>
		/// nbSignatures and AjoutCRLFCFonb are parameters here only, not on
		/// ServiceBankUpdateServiceBank, which takes AjoutCRLF without a signature count.
		/// </summary>
		VallaraRemoteKey BankEbicsCreateServiceBank(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey,
			string nom, string typeFichier, string CheminFichier, string typeEbics, bool test,
			BkETypeSens mode, string mdpCode, bool print, VallaraRemoteKey tfKey, bool crlf, bool paramH003, int nbSignatures, bool AjoutCRLFCFonb);

		bool BankEbicsIncrementBankOrder(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey);

		/// <summary>
		/// dateIni and dateHia are nullable, so a call can leave either date without a value; the
		/// order identifiers and flags travel in the same single call.
		/// </summary>
		bool BankEbicsSetOrderIdBank(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey,
			string ini, string hia, string hpb,
			string orderId, string orderPSR,
			bool useRSA,
			DateTime? dateIni, DateTime? dateHia, string countryCode, bool useSsl3);

		VallaraRemoteKey BankEbicsGetServiceByName(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsInstanceKey, string nomService);

		#endregion

		#region Méthodes pour les instances ServiceBank

		/// <summary>
		/// Unlike BankEbicsCreateServiceBank, this update takes no signature count, so that value
		/// is not passed in when a service is updated.
		/// </summary>
		VallaraRemoteKey ServiceBankUpdateServiceBank(	VallaraRemotingContext context, VallaraRemoteKey serviceBankInstanceKey, 
			string nom, string typeFichier, string CheminFichier, string typeEbics, bool test, 
			BkETypeSens mode, string mdpCode, bool print, VallaraRemoteKey tfKey, bool crlf, bool paramH003,
			bool AjoutCRLF);

		// Gestion des lignes SrvEBInfoSignataire
		// --------------------------------------
		VallaraRemoteKey ServiceBankCreateLinkToSignataire(	VallaraRemotingContext context, VallaraRemoteKey serviceBankInstanceKey, 
			VallaraRemoteKey signataire1Key, VallaraRemoteKey signataire2Key, string montant);

		/// <summary>
		/// The rule to delete is named by a Guid instance id, not by an VallaraRemoteKey like the rule
		/// passed to ServiceBankModifyRegle.
		/// </summary>
		bool ServiceBankDeleteRegle(	VallaraRemotingContext context, VallaraRemoteKey serviceBankInstanceKey, Guid instanceIdRegle);

		VallaraRemoteKey ServiceBankModifyRegle(	VallaraRemotingContext context, VallaraRemoteKey serviceBankInstanceKey, VallaraRemoteKey regleKey, 
			VallaraRemoteKey signataire1Key, VallaraRemoteKey signataire2Key, string montant);

		#endregion

		#region Méthodes pour les instances CertificatX509

		VallaraRemoteKey CertificatX509UpdateCertificatX509(	VallaraRemotingContext context, VallaraRemoteKey certificatX509InstanceKey, 
			Guid idBank, string idCertificat, VallaraDate expireDate, string issuer, VallaraDate notBeforeDate, BkETypeCertificat role, string store, string serialNumber);

		#endregion

		#region Méthodes pour les instances HistoriqueConnexion

		/// <summary>
		/// dateProtocolaire is nullable, so a history update can leave it without a value.
		/// </summary>
		VallaraRemoteKey HistoriqueConnexionUpdateHistoriqueConnexion(	VallaraRemotingContext context, VallaraRemoteKey historiqueConnexionInstanceKey, 
			VallaraRemoteKey serviceEbicsKey, BkEEtatTransfert etat, string libelle, string realName, bool isTest, 
			string transactionId, string nonce, DateTime? dateProtocolaire, string OrderId);

		void HistoriqueConnexionUpdateHistoriqueConnexionFileTemp(	VallaraRemotingContext context, VallaraRemoteKey historiqueConnexionInstanceKey,
			string fileNameTemp, string fileNameListTemp);

		/// <summary>
		/// Takes only the new state, so this call can change the transfer state without passing the
		/// other history fields.
		/// </summary>
		void HistoriqueConnexionSetState(	VallaraRemotingContext context, VallaraRemoteKey historiqueConnexionInstanceKey,
			BkEEtatTransfert newState);

		#endregion

		#region Méthodes pour les instances Session

		VallaraRemoteKey SessionUpdateSession(	VallaraRemotingContext context, VallaraRemoteKey sessionInstanceKey, 
			string nomSession, int repetition, VallaraTime heureDeb, VallaraTime heureFin);

		#endregion

		#region Méthodes pour les instances SessionService

		VallaraRemoteKey SessionServiceUpdateSessionService(	VallaraRemotingContext context, VallaraRemoteKey sessionServiceInstanceKey, 
			VallaraRemoteKey sessionKey, VallaraRemoteKey serviceEbicsKey, int indice);
		
		#endregion

		#region Méthodes pour les instances TypeFichier

		void TypeFichierUpdate(VallaraRemotingContext context, VallaraRemoteKey typeFichierInstanceKey,
			string nommage, string nomMdp, string typeFichier);

		#endregion

		#region Méthodes pour les instances Signataire

		void SignataireModifyCertificat(	VallaraRemotingContext context, VallaraRemoteKey signataireInstanceKey,
			string CN, string SN, string Expir, string Authorite, string certificatA005File);

		#endregion

		#region Méthodes pour les instances BankEbicsToSignataireLink

		/// <summary>
		/// The order strings and certificate keys are set together with the user id and state in
		/// one call.
		/// </summary>
		void BankEbicsToSignataireLinkModify(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsToSignataireLinkInstanceKey,
			string userId, BkEBankState state,
			string orderIni, string orderHia, string orderHpb, string orderTransfert,
			VallaraRemoteKey certificatX002Key, VallaraRemoteKey certificatE002Key);

		/// <summary>
		/// This call passes the status and the order strings but no certificate keys.
		/// </summary>
		void BankEbicsToSignataireLinkChangeStatus(	VallaraRemotingContext context, VallaraRemoteKey bankEbicsToSignataireLinkInstanceKey,
			BkEBankState status, string orderINI, string orderHIA, string orderHPB, string orderTransfert);

		#endregion

		#region Méthodes pour les instances BankManager

		/// <summary>
		/// Méthode permettant de créer une BankEbics
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey de l'instance BankEbics créée</returns>
		VallaraRemoteKey BankManagerCreateBankEbics(	VallaraRemotingContext context,
			string codeBank, string contactBank, string hostID, string nom, string partnerID,
			string url, string userID, VallaraRemoteKey CertifE002Key, VallaraRemoteKey CertifX002Key,
			VallaraRemoteKey CertifA005Key, BkEBankState status, string countryCode);

		bool BankManagerDeleteBankEbics(	VallaraRemotingContext context, VallaraRemoteKey banqueKey);

		/// <summary>
		/// This overload takes an untyped IList, while the overload above takes one key. Both share
		/// a name, so a caller picks the overload by argument type.
		/// </summary>
		bool BankManagerDeleteBankEbics(	VallaraRemotingContext context, System.Collections.IList listBank);

		/// <summary>
		/// Méthode permettant de créer une instance de type CertificatX509
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey de l'instance CertificatX509 créée</returns>
		VallaraRemoteKey BankManagerCreateCertificatX509(	VallaraRemotingContext context, VallaraRemoteKey bankKey, string idCertificat, VallaraDate expireDate,
			string issuer, VallaraDate notBeforeDate, BkETypeCertificat role, string store, string serialNumber);

		/// <summary>
		/// listeService is an untyped IList, so the element type is not checked when the code
		/// compiles.
		/// </summary>
		bool BankManagerDeleteServiceBank(	VallaraRemotingContext context, System.Collections.IList listeService);

		/// <summary>
		/// Méthode permettant de créer une instance de l'objet HistoriqueConnexion
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey de l'instance HistoriqueConnexion créée</returns>
		VallaraRemoteKey BankManagerCreateHistoriqueConnexion(	VallaraRemotingContext context, 
			VallaraRemoteKey serviceEbicsKey, DateTime? debut, DateTime? fin, string commentaire, string fileName, bool isTest, Guid idCmd);

		/// <summary>
		/// Méthode permettant de créer une instance de l'objet HistoriqueConnexion
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey de l'instance HistoriqueConnexion créée</returns>
		VallaraRemoteKey BankManagerCreateHistoriqueConnexion(	VallaraRemotingContext context, 
			VallaraRemoteKey serviceEbicsKey, VallaraRemoteKey sessionKey, string commentaire, string fileName, bool isTest, Guid idCmd);

		bool BankManagerDeleteHistoriqueConnexion(	VallaraRemotingContext context, VallaraRemoteKey historiqueKey);

		/// <summary>
		/// Méthode pour créer une instance de l'objet session
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey de l'instance Session créée</returns>
		VallaraRemoteKey BankManagerCreateSession(	VallaraRemotingContext context, 
			string nomSession, int repetition, VallaraTime heureDeb, VallaraTime heureFin);

		bool BankManagerDeleteSession(	VallaraRemotingContext context, VallaraRemoteKey SessionKey);

		VallaraRemoteKey BankManagerCreateSessionService(	VallaraRemotingContext context,
			VallaraRemoteKey sessionKey, VallaraRemoteKey serviceEbicsKey, int indice);

		bool BankManagerDeleteSessionService(	VallaraRemotingContext context, VallaraRemoteKey SessionServiceKey);

		/// <summary>
		/// Takes a label and a bool state and returns nothing.
		/// </summary>
		void BankManagerChangeBankVisuelExpandByLabel(	VallaraRemotingContext context, string label, bool state);

		/// <summary>
		/// Takes three strings and returns the key of a TypeFichier.
		/// </summary>
		VallaraRemoteKey BankManagerCreateTypeFichierByCodeBy(	VallaraRemotingContext context, string nomEbics, string codeBic, string libelle);

		bool BankManagerDeleteSauvegarde(	VallaraRemotingContext context, VallaraRemoteKey saveKey);

		/// <summary>
		/// Takes a bank key; the next method takes a service key with otherwise the same
		/// parameters.
		/// </summary>
		VallaraRemoteKey BankManagerCreateParamOptionH003Bank(	VallaraRemotingContext context, VallaraRemoteKey bankKey,
			string nomSession, BkETypeParamOptionH003Valeur type, string valeur, int ordre);

		/// <summary>
		/// Same parameters as the bank variant above, with a service key in place of the bank key.
		/// </summary>
		VallaraRemoteKey BankManagerCreateParamOptionH003Service(	VallaraRemotingContext context, VallaraRemoteKey serviceEbicsKey,
			string nomSession, BkETypeParamOptionH003Valeur type, string valeur, int ordre);

		bool BankManagerDeleteParamOptionH003(	VallaraRemotingContext context, VallaraRemoteKey parametreKey);

		/// <summary>
		/// The XML content arrives as raw bytes, not as a file path.
		/// </summary>
		void BankManagerLoadTypeFichierFromXml(	VallaraRemotingContext context, byte[] tab);

		/// <summary>
		/// Création d'une signature
		/// </summary>
		/// <param name="uerId">Numero utilisateur du signataire</param>
		/// <param name="fileName">Nom du fichier signé</param>
		/// <param name="type">Type du certificat</param>
		/// <param name="issuer">pour trouver le signataire (issuer+serial OU checksum+signataire)</param>
		/// <param name="serialNumber">Numéro de série du certificat</param>
		/// <param name="IsRealCertificat">Chercher un certificat réel ou fake</param>
		/// <param name="checksum">Pour trouver un certificat (ou signataire)</param>
		/// <param name="signataireKey">Signataire à qui appartient le certificat</param>
		VallaraRemoteKey BankManagerCreateSignature(	VallaraRemotingContext context, 
			VallaraRemoteKey historiqueKey, string uerId, string fileName, string type, string issuer, 
			string serialNumber, bool IsRealCertificat, string checksum, VallaraRemoteKey signataireKey);

		bool BankManagerDeleteSignature(	VallaraRemotingContext context, VallaraRemoteKey signatureKey);

		IBkCertificatValue BankManagerGetCertificat(	VallaraRemotingContext context, string serialNumber, string store);

		/// <summary>
		/// The collection is both passed in and returned with the same type. withPrivateKey is a
		/// flag passed with the store name.
		/// </summary>
		BkCertificatValueValueCollection BankManagerGetAllCertificatFromStore(	VallaraRemotingContext context,
			Eai.Services.BankEbics.Model.Bank.BkCertificatValueValueCollection certificates, string store, bool withPrivateKey);

		/// <summary>
		/// The certificate arrives as raw bytes, together with a store name.
		/// </summary>
		IBkCertificatValue BankManagerCreateX509CertificatFromBinary(	VallaraRemotingContext context, byte[] certificat, string store);

		/// <summary>
		/// The ref returnLabel lets the call hand a text label back to the caller alongside the
		/// bool result, so pass an initialised string and read it after the call.
		/// </summary>
		bool BankManagerImplementEbicsContextChangeKey(	VallaraRemotingContext context, VallaraRemoteKey bankKey,
			Eai.Services.BankEbics.Model.Bank.IBkCertificatValue certValueA,
			Eai.Services.BankEbics.Model.Bank.IBkCertificatValue certValueE,
			Eai.Services.BankEbics.Model.Bank.IBkCertificatValue certValueX,
			ref string returnLabel);

		/// <summary>
		/// Méthode pour Récupérer les ordres INI, HIA et HPB 
		/// auprés de la banque
		/// Met à jour les certificats banque
		/// </summary>
		bool BankManagerImplementEbicsContextInitialisation(	VallaraRemotingContext context, VallaraRemoteKey bankKey,
			string[] orderIds, byte[] pkcs7, ref bool chain, ref string labelError);

		/// <summary>
		/// debut and fin are plain DateTime values here, so both must always be given, unlike the
		/// nullable dates elsewhere in this contract.
		/// </summary>
		bool BankManagerReceiveEbicsOrder(	VallaraRemotingContext context, VallaraRemoteKey bankKey,
			string orderType, string file, string typeFile,	DateTime debut, DateTime fin);

		/// <summary>
		/// The type and file are given as plain strings.
		/// </summary>
		bool BankManagerFindCustomerDataFromBank(	VallaraRemotingContext context,	VallaraRemoteKey bankKey, string type, string fileName);
				
		/// <summary>
		/// Méthode envoyant une requête pour l'Ordre donné en fonction de la banque et du fichier
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <param name="bankKey">instanceKey de connexionEbics auquel il faut envoyer les données</param>
		/// <param name="order">Ordre</param>
		/// <param name="fileName">Nom du fichier concerné</param>
		/// <param name="orderAttribut">Attribut de l'ordre</param>
		bool BankManagerTransmitEbicsOrder(	VallaraRemotingContext context, VallaraRemoteKey bankKey, string order, string fileName, string orderAttribut);

		/// <summary>
		/// Méthode permettant de vérifier l'existence d'un certificat dans les certificats Windows
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <param name="name">Le nom du certificat</param>
		bool BankManagerCheckCertificatName(	VallaraRemotingContext context, string name);

		/// <summary>
		/// erreur is passed by ref, so a text produced during creation comes back through it
		/// alongside the returned certificate value.
		/// </summary>
		IBkCertificatValue BankManagerCreateAndRecordCertificat(	VallaraRemotingContext context, string nom, string organisation,
			CertificateUsage usage, ref string erreur);

		bool BankManagerCreateSauvegarde(	VallaraRemotingContext context, VallaraRemoteKey historiqueKey);

		/// <summary>
		/// Méthode permettant d'inscrire un nouveau signataire dans la base BankEbics (au niveau global)
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey du signataire créé</returns>
		VallaraRemoteKey BankManagerCreateSignataire(	VallaraRemotingContext context,
			string NomUtilisateur, string CN, string SN, string Expire,
			string OrganismeCertificateur, string certificatFile);

		/// <summary>
		/// Méthode permettant d'inscrire un signataire du point de vue BankEbics (gère l'état d'un signataire face à une banque
		/// et peut être utilisé pour leur associer des services)
		/// </summary>
		/// <param name="context">Variable de contexte</param>
		/// <returns>VallaraRemoteKey du lien entre une banque et un signataire créé</returns>
		VallaraRemoteKey BankManagerCreateBankSignataire(	VallaraRemotingContext context,	VallaraRemoteKey bankKey,
			VallaraRemoteKey signataireKey,	string UserID, BkEBankState state, 
			string orderINI, string orderHIA, string orderHPB, string orderTransfert, 
			VallaraRemoteKey certX002Key, VallaraRemoteKey certE002Key);

		void BankManagerDeleteBankSignataire(	VallaraRemotingContext context, VallaraRemoteKey lienKey);

		/// <summary>
		/// The parameter is named signatureKey, but the method name speaks of a Signataire.
		/// </summary>
		void BankManagerDeleteSignataire(	VallaraRemotingContext context, VallaraRemoteKey signatureKey);

		/// <summary>
		/// labelErreur is a ref parameter, so any message produced by the call reaches the caller
		/// through it next to the bool result.
		/// </summary>
		bool BankManagerImplementEbicsContextInitialisationSignataire(	VallaraRemotingContext context,
			VallaraRemoteKey bankSignataireKey, byte[] pkcs7, ref string labelErreur);

		VallaraRemoteKey BankManagerCreateServiceSignataire(	VallaraRemotingContext context,
			VallaraRemoteKey signataireKey, VallaraRemoteKey serviceBankKey);

		/// <summary>
		/// The parameter is named signataireKey, but the method name speaks of a ServiceSignataire.
		/// </summary>
		void BankManagerDeleteServiceSignataire(	VallaraRemotingContext context, VallaraRemoteKey signataireKey);

		#endregion
	}
}
