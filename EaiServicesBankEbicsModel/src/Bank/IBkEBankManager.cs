/*
 * Declares the contract of the bank-side manager of the EBICS model. It creates and deletes banks,
 * bank services, certificates, connection histories, sessions, signatories, backups and H003
 * option parameters, and runs the operations that exchange keys and orders with a bank. Most
 * entity types get the same query set: a get-all, a lookup by instance Guid, a filtered query
 * taking suchThat, distinctOn and sortedBy strings, and a delete that reports into a
 * VallaraErrorContainer. Most list queries come in pairs, one with and one without a
 * PrinoraQueryContext. The manager reaches its parent through MainManager, and the transmission
 * process it exposes points back to it through its own Manager property. Several key and
 * certificate operations pass a message back through a ref string parameter besides their result.
 */
using System;
using System.Collections;
using Sage.X509;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Eai.Services.BankEbics.Model.Main;

namespace Eai.Services.BankEbics.Model.Bank
{
    /// <summary>
    /// Implementations sit under an IBkEMainManager, which exposes this manager as its BankManager,
    /// so each side can reach the other.
    /// </summary>
    public interface IBkEBankManager : VallaraManager
    {

        #region Relation 1:N Manager

        /// <summary>
	/// Gets the bkE Main Manager
	/// </summary>
	IBkEMainManager MainManager
	{
		get;
	}

        /// <summary>
        /// Gets the transmission process
        /// </summary>
        IBkETransmission Transmission
        {
            get;
        }

        #endregion

        #region BkEBankEbics
        /// <summary>
        /// Builds a bank in one call from its identifiers, URL, state, country code and three
        /// certificates. The three certificate parameters share one type, so passing them in the
        /// wrong E002, X002, A005 order still compiles and would only show up at run time.
        /// </summary>
        BkEBankEbics CreateBankEbics(string codeBank, string contactBank, string hostID, string nom, string partnerID, string url, string userID, BkECertificatX509 CertifE002, BkECertificatX509 CertifX002, BkECertificatX509 CertifA005, BkEBankState status, string countryCode);
        /// <summary>
        /// Deletes a single bank; the overload below takes a batch, and a third overload further
        /// down also reports problems into an error container.
        /// </summary>
        bool DeleteBankEbics( BkEBankEbics banque );
        /// <summary>
        /// The list is a non-generic IList, so the compiler does not check that its elements are
        /// banks; the caller must ensure it.
        /// </summary>
        bool DeleteBankEbics( IList listBank );

		/// <summary>
		/// Creates a certificate record tied to a bank; the store and serialNumber arguments form
		/// the same pair that GetCertificat takes to look a certificate up.
		/// </summary>
		BkECertificatX509 CreateCertificatX509(BkEBankEbics bank, string idCertificat, VallaraDate expireDate, string issuer, VallaraDate notBeforeDate, BkETypeCertificat role, string store, string serialNumber);
        /// <summary>
        /// Batch delete of services passed as an untyped IList; the single-service overload with
        /// error reporting is DeleteServiceBank(BkEServiceBank, VallaraErrorContainer).
        /// </summary>
        bool DeleteServiceBank(IList listeService);

		/// <summary>
		/// Opens a history entry for a service from explicit start and end times, either of which
		/// may be null. idCmd ties the entry to a command; GetHistoriqueConnexionByHistoriqueByCmd
		/// searches by that id passed as a string.
		/// </summary>
		BkEHistoriqueConnexion CreateHistoriqueConnexion(BkEServiceBank serviceEbics, Nullable<DateTime> debut, Nullable<DateTime> fin, string commentaire, string fileName, bool isTest, Guid idCmd);
		/// <summary>
		/// Same as the overload above, but the timing comes from a BkESession instead of explicit
		/// start and end values.
		/// </summary>
		BkEHistoriqueConnexion CreateHistoriqueConnexion(BkEServiceBank serviceEbics, BkESession session, string commentaire, string fileName, bool isTest, Guid idCmd);
		bool DeleteHistoriqueConnexion(BkEHistoriqueConnexion historique);
		/// <summary>
		/// A session has a name, a repetition count and start and end times; CreateSessionService
		/// then attaches services to it.
		/// </summary>
		BkESession CreateSession(string nomSession, int repetition, VallaraTime heureDeb, VallaraTime heureFin);
		bool DeleteSession(BkESession Session);
		/// <summary>
		/// Each link joins one session to one service; indice gives the service's position within
		/// the session.
		/// </summary>
		BkESessionService CreateSessionService(BkESession session, BkEServiceBank serviceEbics, int indice);
		bool DeleteSessionService(BkESessionService SessionService);

		/// <summary>
		/// Sets the expanded flag of the bank display entries matching label to state. The method
		/// returns void, so an unmatched label gives no result to test.
		/// </summary>
		void ChangeBankVisuelExpandByLabel(string label, bool state);
		/// <summary>
		/// Creates a file type from an EBICS name, a code and a label; the lookups in the
		/// BkETypeFichier region search on parameters of the same names.
		/// </summary>
		BkETypeFichier CreateTypeFichierByCodeBy(string nomEbics, string codeBic, string libelle);
		bool DeleteSauvegarde(BkESauvegarde save);

		/// <summary>
		/// Option parameters attach either to a bank (this method) or to a service (the next one).
		/// Each carries a session name, a value type, the value and an ordre giving its position;
		/// GetParamOptionH003ByParamH003VersBank and GetParamOptionH003ByParamH003VersService read
		/// them back.
		/// </summary>
		BkEParamOptionH003 CreateParamOptionH003Bank(BkEBankEbics bank, string nomSession, BkETypeParamOptionH003Valeur type, string valeur, int ordre);
		BkEParamOptionH003 CreateParamOptionH003Service(BkEServiceBank serviceEbics, string nomSession, BkETypeParamOptionH003Valeur type, string valeur, int ordre);
		bool DeleteParamOptionH003( BkEParamOptionH003 parametre );

		/// <summary>
		/// The XML arrives as raw bytes, so the caller reads the file and the text encoding travels
		/// inside the bytes.
		/// </summary>
		void LoadTypeFichierFromXml(byte[] tab);
		/// <summary>
		/// Records a signature against a history entry, with certificate issuer and serial number,
		/// a checksum and the signatory. IsRealCertificat flags whether a real certificate was
		/// used.
		/// </summary>
		BkESignature CreateSignature(BkEHistoriqueConnexion historique, string uerId, string fileName, string type, string issuer, string serialNumber, bool IsRealCertificat, string checksum, BkESignataire signataire);
		bool DeleteSignature(BkESignature signature);
		#endregion
		#region certificat utilitaire
		/// <summary>
		/// Looks a certificate up by serial number within a named store;
		/// CreateX509CertificatFromBinary and GetAllCertificatFromStore take a store name in the
		/// same way.
		/// </summary>
		IBkCertificatValue GetCertificat(string serialNumber, string store);
		/// <summary>
		/// Takes a collection as well as returning one. withPrivateKey states whether the wanted
		/// certificates must hold a private key.
		/// </summary>
		BkCertificatValueValueCollection GetAllCertificatFromStore(BkCertificatValueValueCollection certificates, string store, bool withPrivateKey);
		IBkCertificatValue CreateX509CertificatFromBinary(byte[] certificat, string store);
		#endregion

		#region Ebics
		/// <summary>
		/// Changes the bank's keys from three certificate values named A, E and X, matching the
		/// A005, E002 and X002 certificates that CreateBankEbics takes. Failure is reported by the
		/// bool result, with the message left in returnLabel.
		/// </summary>
		bool ImplementEbicsContextChangeKey(BkEBankEbics bank, IBkCertificatValue certValueA, IBkCertificatValue certValueE, IBkCertificatValue certValueX, ref string returnLabel);
		/// <summary>
		/// Initialises the bank's EBICS context from order ids and PKCS#7 bytes. Besides the bool
		/// result, chain and labelError both come back through ref, so read them after the call.
		/// </summary>
		bool ImplementEbicsContextInitialisation(BkEBankEbics bank, string[] orderIds, byte[] pkcs7, ref bool chain, ref string labelError);

		/// <summary>
		/// Asks the bank for one order type over the debut to fin range, with file and typeFile
		/// describing the file involved.
		/// </summary>
		bool ReceiveEbicsOrder(BkEBankEbics bank, string orderType, string file, string typeFile, DateTime debut, DateTime fin);

		/// <summary>
		/// Queries customer data held by the bank for a type and file name; only a bool comes back.
		/// </summary>
		bool FindCustomerDataFromBank(BkEBankEbics bank, string type, string fileName);
		/// <summary>
		/// Sends an order with its file and attribute. Unlike the context methods, there is no
		/// message parameter, so the bool is the only failure signal.
		/// </summary>
		bool TransmitEbicsOrder(BkEBankEbics bank, string order, string fileName, string orderAttribut);
		#endregion

		#region Gestion des certificats
		/// <summary>
		/// Returns a bool for a candidate certificate name, the same kind of value that
		/// CreateAndRecordCertificat takes as nom.
		/// </summary>
		bool CheckCertificatName(string name);
		/// <summary>
		/// Creates a certificate for a name, an organisation and a Sage.X509 CertificateUsage, and
		/// records it. Errors come back in erreur, so callers should test the returned value and
		/// read erreur together.
		/// </summary>
		IBkCertificatValue CreateAndRecordCertificat(string nom, string organisation, CertificateUsage usage, ref string erreur);

		#endregion

		#region Gestion des sauvegardes
		/// <summary>
		/// Backs up one history entry and reports success as a bool, unlike the parameterless
		/// CreateSauvegarde, which returns the new instance.
		/// </summary>
		bool CreateSauvegarde(BkEHistoriqueConnexion historique);
		#endregion

		#region Gestion de signature

		/// <summary>
		/// All signatory details, the expiry included, are passed as strings, so the call site does
		/// no type checking on them.
		/// </summary>
		BkESignataire CreateSignataire(string NomUtilisateur, string CN, string SN, string Expire, string OrganismeCertificateur, string certificatFile);
		/// <summary>
		/// Links a signatory to a bank with its own user id, state, INI, HIA and HPB order ids, a
		/// transfer order, and X002 and E002 certificates.
		/// ImplementEbicsContextInitialisationSignataire works on the returned link.
		/// </summary>
		BkEBankEbicsToSignataireLink CreateBankSignataire(BkEBankEbics bank, BkESignataire signataire, string UserID, BkEBankState state, string orderINI, string orderHIA, string orderHPB, string orderTransfert, BkECertificatX509 certX002, BkECertificatX509 certE002);

		/// <summary>
		/// Removes a bank–signatory link made by CreateBankSignataire.
		/// </summary>
		void DeleteBankSignataire(BkEBankEbicsToSignataireLink lien);
		void DeleteSignataire(BkESignataire signature);
		/// <summary>
		/// Signatory counterpart of ImplementEbicsContextInitialisation. It takes the link and the
		/// PKCS#7 bytes, but no order ids and no chain flag, and returns its error text in
		/// labelErreur.
		/// </summary>
		bool ImplementEbicsContextInitialisationSignataire(BkEBankEbicsToSignataireLink bankSignataire, byte[] pkcs7, ref string labelErreur);

		/// <summary>
		/// Returns a BkERegleDeSignature joining one signatory to one service;
		/// DeleteServiceSignataire removes it.
		/// </summary>
		BkERegleDeSignature CreateServiceSignataire(BkESignataire signataire, BkEServiceBank serviceBank);
		void DeleteServiceSignataire(BkERegleDeSignature signataire);
		#endregion

		#region BkEBankEbics
		/// <summary>
		/// This pair sets the pattern for list queries: one overload without and one with a
		/// PrinoraQueryContext.
		/// </summary>
		VallaraList<BkEBankEbics> GetAllBankEbics();
		VallaraList<BkEBankEbics> GetAllBankEbics(PrinoraQueryContext queryContext);
		BkEBankEbics GetBankEbics(System.Guid instanceId);
		/// <summary>
		/// suchThat filters, distinctOn removes duplicates on the fields it names, and sortedBy
		/// orders the result. The other entities repeat this three-string form.
		/// </summary>
		VallaraList<BkEBankEbics> GetBankEbics(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkEBankEbics> GetBankEbics(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		/// <summary>
		/// The third DeleteBankEbics overload; problems go into errorContainer as well as the bool
		/// result.
		/// </summary>
		bool DeleteBankEbics(BkEBankEbics bankEbics, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Returns one bank for a name, not a list, so a caller cannot see from the result whether
		/// several banks share that name.
		/// </summary>
		BkEBankEbics GetBankEbicsByBankName(string nom);
		#endregion

		#region BkEServiceBank
		VallaraList<BkEServiceBank> GetAllServiceBanks();
		VallaraList<BkEServiceBank> GetAllServiceBanks(PrinoraQueryContext queryContext);
		BkEServiceBank GetServiceBank(System.Guid instanceId);
		VallaraList<BkEServiceBank> GetServiceBanks(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkEServiceBank> GetServiceBanks(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteServiceBank(BkEServiceBank serviceBank, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Services belonging to one bank, selected by the bank's Guid.
		/// </summary>
		VallaraList<BkEServiceBank> GetServiceBankByLienBanque(System.Guid identifiantBanque);
		VallaraList<BkEServiceBank> GetServiceBankByLienBanque(PrinoraQueryContext queryContext, System.Guid identifiantBanque);
		VallaraList<BkEServiceBank> GetServiceBankByServiceByType(string nomMdp);
		VallaraList<BkEServiceBank> GetServiceBankByServiceByType(PrinoraQueryContext queryContext, string nomMdp);
		VallaraList<BkEServiceBank> GetServiceBankByServiceByFile(string cheminFichier);
		VallaraList<BkEServiceBank> GetServiceBankByServiceByFile(PrinoraQueryContext queryContext, string cheminFichier);
		#endregion

		#region BkECertificatX509
		VallaraList<BkECertificatX509> GetAllCertificatX509s();
		VallaraList<BkECertificatX509> GetAllCertificatX509s(PrinoraQueryContext queryContext);
		BkECertificatX509 GetCertificatX509(System.Guid instanceId);
		VallaraList<BkECertificatX509> GetCertificatX509s(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkECertificatX509> GetCertificatX509s(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteCertificatX509(BkECertificatX509 certificatX509, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Looks a certificate up by its own Guid and the Guid of its bank together.
		/// </summary>
		BkECertificatX509 GetCertificatX509ByrelationBank(System.Guid instanceId, System.Guid idBank);
		#endregion

		#region BkEHistoriqueConnexion
		VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexions();
		VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexions(PrinoraQueryContext queryContext);
		BkEHistoriqueConnexion GetHistoriqueConnexion(System.Guid instanceId);
		VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexions(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexions(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteHistoriqueConnexion(BkEHistoriqueConnexion historiqueConnexion, VallaraErrorContainer errorContainer);
		/// <summary>
		/// The same entries as GetAllHistoriqueConnexions, ordered by timestamp.
		/// </summary>
		VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexionsByTimeStamp();
		VallaraList<BkEHistoriqueConnexion> GetAllHistoriqueConnexionsByTimeStamp(PrinoraQueryContext queryContext);
		/// <summary>
		/// idCmd is a string here, while CreateHistoriqueConnexion takes a Guid, so callers must
		/// turn the Guid into text before searching.
		/// </summary>
		VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexionByHistoriqueByCmd(string idCmd);
		VallaraList<BkEHistoriqueConnexion> GetHistoriqueConnexionByHistoriqueByCmd(PrinoraQueryContext queryContext, string idCmd);
		#endregion

		#region BkESession
		VallaraList<BkESession> GetAllSessions();
		VallaraList<BkESession> GetAllSessions(PrinoraQueryContext queryContext);
		BkESession GetSession(System.Guid instanceId);
		VallaraList<BkESession> GetSessions(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkESession> GetSessions(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteSession(BkESession session, VallaraErrorContainer errorContainer);
		#endregion

		#region BkESessionService
		VallaraList<BkESessionService> GetAllSessionServices();
		VallaraList<BkESessionService> GetAllSessionServices(PrinoraQueryContext queryContext);
		BkESessionService GetSessionService(System.Guid instanceId);
		VallaraList<BkESessionService> GetSessionServices(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkESessionService> GetSessionServices(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteSessionService(BkESessionService sessionService, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Session–service links for one service, selected by that service's Guid.
		/// </summary>
		VallaraList<BkESessionService> GetSessionServiceByGetByIndexSessionServiceService(System.Guid instanceService);
		VallaraList<BkESessionService> GetSessionServiceByGetByIndexSessionServiceService(PrinoraQueryContext queryContext, System.Guid instanceService);
		#endregion

		#region BkETypeFichier
		VallaraList<BkETypeFichier> GetAllTypeFichiers();
		VallaraList<BkETypeFichier> GetAllTypeFichiers(PrinoraQueryContext queryContext);
		BkETypeFichier GetTypeFichier(System.Guid instanceId);
		VallaraList<BkETypeFichier> GetTypeFichiers(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkETypeFichier> GetTypeFichiers(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteTypeFichier(BkETypeFichier typeFichier, VallaraErrorContainer errorContainer);
		VallaraList<BkETypeFichier> GetTypeFichierByTypeByCodeBic(string codeBic);
		VallaraList<BkETypeFichier> GetTypeFichierByTypeByCodeBic(PrinoraQueryContext queryContext, string codeBic);
		VallaraList<BkETypeFichier> GetTypeFichierByLabelEbics(string labelEbics);
		VallaraList<BkETypeFichier> GetTypeFichierByLabelEbics(PrinoraQueryContext queryContext, string labelEbics);
		VallaraList<BkETypeFichier> GetTypeFichierByLabelCFonb(string labelCFonb);
		VallaraList<BkETypeFichier> GetTypeFichierByLabelCFonb(PrinoraQueryContext queryContext, string labelCFonb);
		/// <summary>
		/// Combines the code, EBICS label and CFONB label in one search; the overloads above search
		/// on a single one of these fields.
		/// </summary>
		VallaraList<BkETypeFichier> GetTypeFichierByTypeEbicsCFonbBic(string codeBic, string labelEbics, string labelCFonb);
		VallaraList<BkETypeFichier> GetTypeFichierByTypeEbicsCFonbBic(PrinoraQueryContext queryContext, string codeBic, string labelEbics, string labelCFonb);
		/// <summary>
		/// Filters file types by a BkENormeTypeFichierEnum value.
		/// </summary>
		VallaraList<BkETypeFichier> GetTypeFichierByTypeFichierParNorme(BkENormeTypeFichierEnum typeNorme);
		VallaraList<BkETypeFichier> GetTypeFichierByTypeFichierParNorme(PrinoraQueryContext queryContext, BkENormeTypeFichierEnum typeNorme);
		#endregion

		#region BkEBankVisuel
		VallaraList<BkEBankVisuel> GetAllBankVisuels();
		VallaraList<BkEBankVisuel> GetAllBankVisuels(PrinoraQueryContext queryContext);
		BkEBankVisuel GetBankVisuel(System.Guid instanceId);
		VallaraList<BkEBankVisuel> GetBankVisuels(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkEBankVisuel> GetBankVisuels(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteBankVisuel(BkEBankVisuel bankVisuel, VallaraErrorContainer errorContainer);
		#endregion

		#region BkESauvegarde
		VallaraList<BkESauvegarde> GetAllSauvegardes();
		VallaraList<BkESauvegarde> GetAllSauvegardes(PrinoraQueryContext queryContext);
		BkESauvegarde GetSauvegarde(System.Guid instanceId);
		VallaraList<BkESauvegarde> GetSauvegardes(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkESauvegarde> GetSauvegardes(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteSauvegarde(BkESauvegarde sauvegarde, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Backups ordered by date.
		/// </summary>
		VallaraList<BkESauvegarde> GetAllSauvegardesByByDate();
		VallaraList<BkESauvegarde> GetAllSauvegardesByByDate(PrinoraQueryContext queryContext);
		#endregion

		#region BkEBanckConfiguration
		/// <summary>
		/// A single configuration object is read through this property rather than through the
		/// query set that the other entities get; CreateBanckConfiguration builds an instance.
		/// </summary>
		BkEBanckConfiguration BanckConfiguration
		{
			get;
		}
		#endregion

		#region BkEParamOptionH003
		VallaraList<BkEParamOptionH003> GetAllParamOptionH003s();
		VallaraList<BkEParamOptionH003> GetAllParamOptionH003s(PrinoraQueryContext queryContext);
		BkEParamOptionH003 GetParamOptionH003(System.Guid instanceId);
		VallaraList<BkEParamOptionH003> GetParamOptionH003s(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkEParamOptionH003> GetParamOptionH003s(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteParamOptionH003(BkEParamOptionH003 paramOptionH003, VallaraErrorContainer errorContainer);
		/// <summary>
		/// The id is nullable because a parameter may belong to a service rather than to a bank.
		/// </summary>
		VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersBank(System.Nullable<System.Guid> instanceIdExternBank);
		VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersBank(PrinoraQueryContext queryContext, System.Nullable<System.Guid> instanceIdExternBank);
		VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersService(System.Nullable<System.Guid> instanceIdExternService);
		VallaraList<BkEParamOptionH003> GetParamOptionH003ByParamH003VersService(PrinoraQueryContext queryContext, System.Nullable<System.Guid> instanceIdExternService);
		#endregion

		#region BkESignature
		VallaraList<BkESignature> GetAllSignatures();
		VallaraList<BkESignature> GetAllSignatures(PrinoraQueryContext queryContext);
		BkESignature GetSignature(System.Guid instanceId);
		VallaraList<BkESignature> GetSignatures(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkESignature> GetSignatures(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteSignature(BkESignature signature, VallaraErrorContainer errorContainer);
		#endregion

		#region BkESignataire
		VallaraList<BkESignataire> GetAllSignataires();
		VallaraList<BkESignataire> GetAllSignataires(PrinoraQueryContext queryContext);
		BkESignataire GetSignataire(System.Guid instanceId);
		VallaraList<BkESignataire> GetSignataires(string suchThat, string distinctOn, string sortedBy);
		VallaraList<BkESignataire> GetSignataires(PrinoraQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteSignataire(BkESignataire signataire, VallaraErrorContainer errorContainer);
		/// <summary>
		/// Finds one signatory by the serial number of its certificate; the next method finds one
		/// by user name.
		/// </summary>
		BkESignataire GetSignataireBySignataireBySerialNumber(string serialNumberCert);
		BkESignataire GetSignataireBySignataireName(string utilisateur);
		#endregion

		#region BkEBankEbicsToSignataireLink
		BkEBankEbicsToSignataireLink GetBankEbicsToSignataireLink(System.Guid instanceId);
		/// <summary>
		/// Links can only be read by id or all at once; there is no filtered query here, and
		/// removal goes through DeleteBankSignataire.
		/// </summary>
		VallaraList<BkEBankEbicsToSignataireLink> GetAllBankEbicsToSignataireLinks();
		VallaraList<BkEBankEbicsToSignataireLink> GetAllBankEbicsToSignataireLinks(PrinoraQueryContext queryContext);
		#endregion

		#region BkERegleDeSignature
		/// <summary>
		/// Rules can only be read by id or all at once; removal goes through DeleteRegleDeSignature
		/// or DeleteServiceSignataire.
		/// </summary>
		VallaraList<BkERegleDeSignature> GetAllRegleDeSignatures();
		VallaraList<BkERegleDeSignature> GetAllRegleDeSignatures(PrinoraQueryContext queryContext);
		BkERegleDeSignature GetRegleDeSignature(System.Guid instanceId);
		bool DeleteRegleDeSignature(BkERegleDeSignature regleDeSignature, VallaraErrorContainer errorContainer);
		#endregion

		#region Instance creation
		/// <summary>
		/// Creates an instance of classifier BkEBankEbics
		/// </summary>
		/// <returns>The created instance</returns>
		BkEBankEbics CreateBankEbics();
		/// <summary>
		/// Creates an instance of classifier BkEServiceBank
		/// </summary>
		/// <returns>The created instance</returns>
		BkEServiceBank CreateServiceBank();
		/// <summary>
		/// Creates an instance of classifier BkECertificatX509
		/// </summary>
		/// <returns>The created instance</returns>
		BkECertificatX509 CreateCertificatX509();
		/// <summary>
		/// Creates an instance of classifier BkEHistoriqueConnexion
		/// </summary>
		/// <returns>The created instance</returns>
		BkEHistoriqueConnexion CreateHistoriqueConnexion();
		/// <summary>
		/// Creates an instance of classifier BkESession
		/// </summary>
		/// <returns>The created instance</returns>
		BkESession CreateSession();
		/// <summary>
		/// Creates an instance of classifier BkESessionService
		/// </summary>
		/// <returns>The created instance</returns>
		BkESessionService CreateSessionService();
		/// <summary>
		/// Creates an instance of classifier BkETypeFichier
		/// </summary>
		/// <returns>The created instance</returns>
		BkETypeFichier CreateTypeFichier();
		/// <summary>
		/// Creates an instance of classifier BkEBankVisuel
		/// </summary>
		/// <returns>The created instance</returns>
		BkEBankVisuel CreateBankVisuel();
		/// <summary>
		/// Creates an instance of classifier BkESauvegarde
		/// </summary>
		/// <returns>The created instance</returns>
		BkESauvegarde CreateSauvegarde();
		/// <summary>
		/// Creates an instance of classifier BkEBanckConfiguration
		/// </summary>
		/// <returns>The created instance</returns>
		BkEBanckConfiguration CreateBanckConfiguration();
		/// <summary>
		/// Creates an instance of classifier BkEParamOptionH003
		/// </summary>
		/// <returns>The created instance</returns>
		BkEParamOptionH003 CreateParamOptionH003();
		/// <summary>
		/// Creates an instance of classifier BkESignature
		/// </summary>
		/// <returns>The created instance</returns>
		BkESignature CreateSignature();
		/// <summary>
		/// Creates an instance of classifier BkESignataire
		/// </summary>
		/// <returns>The created instance</returns>
		BkESignataire CreateSignataire();
		/// <summary>
		/// Creates an instance of classifier BkEBankEbicsToSignataireLink
		/// </summary>
		/// <returns>The created instance</returns>
		BkEBankEbicsToSignataireLink CreateBankEbicsToSignataireLink();
		/// <summary>
		/// Creates an instance of classifier BkERegleDeSignature
		/// </summary>
		/// <returns>The created instance</returns>
		BkERegleDeSignature CreateRegleDeSignature();
		#endregion

    }
}
