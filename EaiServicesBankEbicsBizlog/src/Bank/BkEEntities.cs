/*
 * Defines the persistent objects for banks, bank services, sessions, session-to-service links and
 * transfer history, plus one shared object type for the remaining bank tables. Each class reads
 * and writes its columns through the property descriptors of its nested Factory, reached through
 * _f. Its Update methods change several columns inside a transaction scope that is committed at
 * the end. Relations are stored as Guid keys: setting a related object writes only its key, and
 * reading it back goes through the framework's relation property. Interface members that are not
 * handled here throw NotSupportedException on every call.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Eai.Services.BankEbics.Model.Bank;
using Eai.Services.BankEbics.Model.Main;

namespace Eai.Services.BankEbics.Bizlog.Bank
{
	/// <summary>
	/// A bank reached by EBICS (table BkEBankEbics): its connection (URL, host, partner, user), the state
	/// of its key initialisation and its services.
	/// </summary>
	[Serializable]
	public sealed class BkEBankEbicsObject : VallaraBaseObject, BkEBankEbics
	{
		[Serializable]
		public sealed class Factory : BkEBankEbicsModel
		{
			/// <summary>
			/// Gives the framework the table name "BkEBankEbics". NewInstance reaches the private
			/// constructor, so bank objects are only created through this factory.
			/// </summary>
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkEBankEbicsObject), "BkEBankEbics") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new BkEBankEbicsObject(this, mainMng); }
		}

		private BkEBankEbicsObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		/// <summary>
		/// Returns the Factory that created this object. Every property below takes its column
		/// descriptor from it.
		/// </summary>
		private Factory _f { get { return (Factory)GetFactory(); } }

		/// <summary>
		/// Explicit interface member: callers going through IBkEEbicsTransactable get the main
		/// manager cast to the program's interface.
		/// </summary>
		IBkEMainManager IBkEEbicsTransactable.MainManager { get { return (IBkEMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		/// <summary>
		/// Another name for InstanceId. The manager passes it as the key when it looks up a bank's
		/// services by the LienBanque index.
		/// </summary>
		public Guid ClefPrimaire { get { return InstanceId; } }
		public string Nom { get { return StringPropertyValue(_f.NomProperty); } set { SetStringPropertyValue(_f.NomProperty, value); } }
		public string CodeBank { get { return StringPropertyValue(_f.CodeBankProperty); } set { SetStringPropertyValue(_f.CodeBankProperty, value); } }
		public string ContactBank { get { return StringPropertyValue(_f.ContactBankProperty); } set { SetStringPropertyValue(_f.ContactBankProperty, value); } }
		/// <summary>
		/// Stored as an enum column. UpdateBankState and UpdateBankData set it, and StatusLabelBank
		/// turns it into display text.
		/// </summary>
		public BkEBankState StatusBank { get { return (BkEBankState)EnumPropertyValue(_f.StatusBankProperty); } set { SetEnumPropertyValue(_f.StatusBankProperty, value); } }
		public string UrlBank { get { return StringPropertyValue(_f.UrlBankProperty); } set { SetStringPropertyValue(_f.UrlBankProperty, value); } }
		public string HostID { get { return StringPropertyValue(_f.HostIDProperty); } set { SetStringPropertyValue(_f.HostIDProperty, value); } }
		public string UserID { get { return StringPropertyValue(_f.UserIDProperty); } set { SetStringPropertyValue(_f.UserIDProperty, value); } }
		public string PartnerID { get { return StringPropertyValue(_f.PartnerIDProperty); } set { SetStringPropertyValue(_f.PartnerIDProperty, value); } }
		/// <summary>
		/// These Certif* columns hold certificate row keys as nullable Guids, with null meaning no
		/// certificate. UpdateBankData fills five of them, reducing certificate objects to keys
		/// with _id.
		/// </summary>
		public Guid? CertifE002 { get { return NullableGuidPropertyValue(_f.CertifE002Property); } set { SetPropertyValue(_f.CertifE002Property, value); } }
		public Guid? CertifX002 { get { return NullableGuidPropertyValue(_f.CertifX002Property); } set { SetPropertyValue(_f.CertifX002Property, value); } }
		public Guid? CertifBankE002 { get { return NullableGuidPropertyValue(_f.CertifBankE002Property); } set { SetPropertyValue(_f.CertifBankE002Property, value); } }
		public Guid? CertifA005 { get { return NullableGuidPropertyValue(_f.CertifA005Property); } set { SetPropertyValue(_f.CertifA005Property, value); } }
		public Guid? CertifBankX002 { get { return NullableGuidPropertyValue(_f.CertifBankX002Property); } set { SetPropertyValue(_f.CertifBankX002Property, value); } }
		public Guid? CertifBankSsl { get { return NullableGuidPropertyValue(_f.CertifBankSslProperty); } set { SetPropertyValue(_f.CertifBankSslProperty, value); } }
		public BkECertificatX509 CertificatX509_E002 { get { return (BkECertificatX509)GetPropertyValue(_f.CertificatX509_E002Property); } set { SetPropertyValue(_f.CertificatX509_E002Property, value); } }
		public BkECertificatX509 CertificatX509_X002 { get { return (BkECertificatX509)GetPropertyValue(_f.CertificatX509_X002Property); } set { SetPropertyValue(_f.CertificatX509_X002Property, value); } }
		public BkECertificatX509 CertificatX509BankE002 { get { return (BkECertificatX509)GetPropertyValue(_f.CertificatX509BankE002Property); } set { SetPropertyValue(_f.CertificatX509BankE002Property, value); } }
		public BkECertificatX509 CertificatX509_A005 { get { return (BkECertificatX509)GetPropertyValue(_f.CertificatX509_A005Property); } set { SetPropertyValue(_f.CertificatX509_A005Property, value); } }
		public BkECertificatX509 CertificatX509BankX002 { get { return (BkECertificatX509)GetPropertyValue(_f.CertificatX509BankX002Property); } set { SetPropertyValue(_f.CertificatX509BankX002Property, value); } }
		public BkECertificatX509 CertificatX509_BankSSL { get { return (BkECertificatX509)GetPropertyValue(_f.CertificatX509_BankSSLProperty); } set { SetPropertyValue(_f.CertificatX509_BankSSLProperty, value); } }
		public string OrderIDINI { get { return StringPropertyValue(_f.OrderIDINIProperty); } set { SetStringPropertyValue(_f.OrderIDINIProperty, value); } }
		public string OrderIDHIA { get { return StringPropertyValue(_f.OrderIDHIAProperty); } set { SetStringPropertyValue(_f.OrderIDHIAProperty, value); } }
		public string OrderIDHPB { get { return StringPropertyValue(_f.OrderIDHPBProperty); } set { SetStringPropertyValue(_f.OrderIDHPBProperty, value); } }
		/// <summary>
		/// OrderID is the running order number that IncrementBankOrder moves on. SetOrderIdBank
		/// overwrites it together with OrderIDINI, OrderIDHIA and OrderIDHPB.
		/// </summary>
		public string OrderID { get { return StringPropertyValue(_f.OrderIDProperty); } set { SetStringPropertyValue(_f.OrderIDProperty, value); } }
		/// <summary>
		/// SetOrderIdBank writes these two timestamps only when it is given a date, so an earlier
		/// value survives a call with null.
		/// </summary>
		public VallaraTimestamp DateINI { get { return TimestampPropertyValue(_f.DateINIProperty); } set { SetTimestampPropertyValue(_f.DateINIProperty, value); } }
		public VallaraTimestamp DateHIA { get { return TimestampPropertyValue(_f.DateHIAProperty); } set { SetTimestampPropertyValue(_f.DateHIAProperty, value); } }
		public string LibelleInitialisation { get { return StringPropertyValue(_f.LibelleInitialisationProperty); } set { SetStringPropertyValue(_f.LibelleInitialisationProperty, value); } }
		public bool RsaKey { get { return BooleanPropertyValue(_f.RsaKeyProperty); } set { SetBooleanPropertyValue(_f.RsaKeyProperty, value); } }
		public string PSR { get { return StringPropertyValue(_f.PSRProperty); } set { SetStringPropertyValue(_f.PSRProperty, value); } }
		public string LastError { get { return StringPropertyValue(_f.LastErrorProperty); } set { SetStringPropertyValue(_f.LastErrorProperty, value); } }
		public string CountryCode { get { return StringPropertyValue(_f.CountryCodeProperty); } set { SetStringPropertyValue(_f.CountryCodeProperty, value); } }
		public bool UseSSL3 { get { return BooleanPropertyValue(_f.UseSSL3Property); } set { SetBooleanPropertyValue(_f.UseSSL3Property, value); } }
		public string CertificatA005File { get { return StringPropertyValue(_f.CertificatA005FileProperty); } set { SetStringPropertyValue(_f.CertificatA005FileProperty, value); } }
		public bool SignatureExterne { get { return BooleanPropertyValue(_f.SignatureExterneProperty); } set { SetBooleanPropertyValue(_f.SignatureExterneProperty, value); } }
		/// <summary>
		/// The related collection of the bank's services. GetServiceByName and GetFromServiceBank
		/// scan it in the order the framework returns.
		/// </summary>
		public VallaraList<BkEServiceBank> ServiceBank { get { return (VallaraList<BkEServiceBank>)CollectionPropertyValue(_f.ServiceBankProperty); } }
		public VallaraList<BkEParamOptionH003> ParamOptionH003 { get { return (VallaraList<BkEParamOptionH003>)CollectionPropertyValue(_f.ParamOptionH003Property); } }
		public VallaraList<BkEBankEbicsToSignataireLink> Links { get { return (VallaraList<BkEBankEbicsToSignataireLink>)CollectionPropertyValue(_f.LinksProperty); } }

		/// <summary>
		/// Turns a stored object into its key. Null gives null; any other object must implement
		/// IVallaraInstanceIdHolder, or the cast throws InvalidCastException. The certificate keys,
		/// TypeFichier and Sauvegarde setters in this file rely on it so that null clears the key.
		/// </summary>
		internal static Guid? _id(object instance)
		{
			return instance == null ? null : ((IVallaraInstanceIdHolder)instance).InstanceId;
		}

		/// <summary>The label of the state, from the model's strings.</summary>
		public string StatusLabelBank
		{
			// Looks up a resource key made of "BkEBankState" and the enum name; for example,
			// Unknow gives "BkEBankStateUnknow". When no resource matches, GetString returns null
			// and the enum name itself is shown.
			get { return BkEBankBaseStrings.ResourceManager.GetString("BkEBankState" + StatusBank) ?? StatusBank.ToString(); }
		}

		/// <summary>The key initialisation needs the bank's address and the three identifiers.</summary>
		public bool IsBankDataOkForInitialisation
		{
			// Only null or empty strings count as missing, so a value made only of spaces passes
			// this check.
			get { return !string.IsNullOrEmpty(UrlBank) && !string.IsNullOrEmpty(HostID) && !string.IsNullOrEmpty(PartnerID) && !string.IsNullOrEmpty(UserID); }
		}

		/// <summary>
		/// Sets the state in its own scope and always returns true. A failure surfaces as an
		/// exception from the framework, not as false.
		/// </summary>
		public bool UpdateBankState(BkEBankState status)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				StatusBank = status;
				scope.Commit();
			}
			return true;
		}

		/// <summary>
		/// Overwrites all seven identifying columns, the state, five certificate keys, the label
		/// and the country from the arguments, nulls included. A caller changing one field must
		/// therefore pass the current values of all the others. CertifBankSsl is the only
		/// certificate key left as it was.
		/// </summary>
		public BkEBankEbics UpdateBankData(string codeBank, string contactBank, string hostID, string nom, string partnerID, string url, string userID, BkEBankState status, BkECertificatX509 certifE002, BkECertificatX509 certifX002, BkECertificatX509 certifA005, BkECertificatX509 certifBankE002, BkECertificatX509 certifBankX002, string libelle, string countryCode)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				CodeBank = codeBank;
				ContactBank = contactBank;
				HostID = hostID;
				Nom = nom;
				PartnerID = partnerID;
				UrlBank = url;
				UserID = userID;
				StatusBank = status;
				CertifE002 = _id(certifE002);
				CertifX002 = _id(certifX002);
				CertifA005 = _id(certifA005);
				CertifBankE002 = _id(certifBankE002);
				CertifBankX002 = _id(certifBankX002);
				LibelleInitialisation = libelle;
				CountryCode = countryCode;
				scope.Commit();
			}
			return this;
		}

		/// <summary>
		/// The service row is made by the bank manager's factory and tied to this bank through
		/// BankEbics, which writes IdentifiantBanque, before Set fills its columns. All of this
		/// happens in one scope. The argument AjoutCRLFCFonb reaches Set as ajoutCRLF, which sets
		/// both AddCrLF and AddCrLfCFonb.
		/// </summary>
		public BkEServiceBank CreateServiceBank(string nom, string typeFichier, string CheminFichier, string typeEbics, bool test, BkETypeSens mode, string mdpCode, bool print, BkETypeFichier tf, bool crlf, bool paramH003, int nbSignatures, bool AjoutCRLFCFonb)
		{
			BkEServiceBankObject service;
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				service = (BkEServiceBankObject)((IBkEMainManager)MainManager).BankManager.CreateServiceBank();
				service.BankEbics = this;
				service.Set(nom, typeFichier, CheminFichier, typeEbics, test, mode, mdpCode, print, tf, crlf, paramH003, AjoutCRLFCFonb);
				scope.Commit();
			}
			return service;
		}

		/// <summary>
		/// Moves the order number on: EBICS order ids are one letter and three alphanumerics (A000 …
		/// A999, A00A … ZZZZ); the first is A001.
		/// </summary>
		public bool IncrementBankOrder()
		{
			// 36 symbols: digits 0–9 at indexes 0–9 and letters A–Z at indexes 10–35. When a carry
			// reaches position 0, that position is pushed to index 10 or above, so it becomes a
			// letter.
			const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			string current = OrderID;
			// A missing OrderID, or one not four characters long, restarts from A000, so the first
			// result is A001. Lower-case input is upper-cased before counting.
			char[] id = string.IsNullOrEmpty(current) || current.Length != 4 ? "A000".ToCharArray() : current.ToUpperInvariant().ToCharArray();
			// Counts from right to left. A position below Z moves on one symbol and stops; a
			// position at Z becomes 0 (A at position 0) and carries left. Examples: A009 gives
			// A00A, A00Z gives A010, A99Z gives A9A0, and ZZZZ wraps to A000. A character outside
			// the table has IndexOf -1, so it becomes 0, or A at position 0.
			for (int i = 3; i >= 0; i--)
			{
				int next = digits.IndexOf(id[i]) + 1;
				if (i == 0 && next < 10)
					next = 10;
				if (next < digits.Length)
				{
					id[i] = digits[next];
					break;
				}
				id[i] = i == 0 ? 'A' : '0';
			}
			// Only the write is inside the scope; the new value is computed from OrderID as read
			// beforehand. The method always returns true.
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				OrderID = new string(id);
				scope.Commit();
			}
			return true;
		}

		/// <summary>
		/// Sets the key-initialisation identifiers in one scope. PSR is replaced only by a
		/// non-empty value, and the two dates only when given. The order ids, RSA flag, country
		/// code and SSL3 flag are always overwritten, null included, and the method always returns
		/// true.
		/// </summary>
		public bool SetOrderIdBank(string ini, string hia, string hpb, string orderId, string orderPSR, bool useRSA, DateTime? dateIni, DateTime? dateHia, string countryCode, bool useSsl3)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				OrderIDINI = ini;
				OrderIDHIA = hia;
				OrderIDHPB = hpb;
				OrderID = orderId;
				if (!string.IsNullOrEmpty(orderPSR))
					PSR = orderPSR;
				RsaKey = useRSA;
				if (dateIni.HasValue)
					DateINI = (VallaraTimestamp)VallaraTimestamp.DefaultDomain.ConvertValue(dateIni.Value);
				if (dateHia.HasValue)
					DateHIA = (VallaraTimestamp)VallaraTimestamp.DefaultDomain.ConvertValue(dateHia.Value);
				CountryCode = countryCode;
				UseSSL3 = useSsl3;
				scope.Commit();
			}
			return true;
		}

		/// <summary>
		/// Returns the first service whose name equals nomService under a case-insensitive ordinal
		/// comparison. Returns null when none matches or the bank has no services.
		/// </summary>
		public BkEServiceBank GetServiceByName(string nomService)
		{
			foreach (BkEServiceBank service in ServiceBank)
				if (string.Equals(service.NomService, nomService, StringComparison.OrdinalIgnoreCase))
					return service;
			return null;
		}

		/// <summary>
		/// Compares each service's own InstanceId, not its IdentifiantBanque, with the argument.
		/// Returns the first match, or null when none matches.
		/// </summary>
		public BkEServiceBank GetFromServiceBank(Guid identifiantBanque)
		{
			foreach (BkEServiceBank service in ServiceBank)
				if (service.InstanceId == identifiantBanque)
					return service;
			return null;
		}

		/// <summary>
		/// From here to the end of the class, every member throws NotSupportedException on each
		/// call, including the Signataire getter.
		/// </summary>
		public BkEBankEbics UpdateBankEbicsCertificat(BkETypeCertificat type, BkECertificatX509 certificat) { throw new NotSupportedException("BkEBankEbics.UpdateBankEbicsCertificat is not used by this program"); }
		public bool UpdateBankSignatureExterne(bool useSecurite, string fileName) { throw new NotSupportedException("BkEBankEbics.UpdateBankSignatureExterne is not used by this program"); }
		public BkEParamOptionH003 GetFromParamOptionH003(Guid? instanceIdExternBank) { throw new NotSupportedException("BkEBankEbics.GetFromParamOptionH003 is not used by this program"); }
		public BkEBankEbicsToSignataireLink AddSignataire(BkESignataire signataire) { throw new NotSupportedException("BkEBankEbics.AddSignataire is not used by this program"); }
		public VallaraList<BkESignataire> Signataire { get { throw new NotSupportedException("BkEBankEbics.Signataire is not used by this program"); } }
		public BkEBankEbicsToSignataireLink GetFromLinks(Guid targetSignataireInstanceId) { throw new NotSupportedException("BkEBankEbics.GetFromLinks is not used by this program"); }
	}

	/// <summary>
	/// A service of a bank (table BkEServiceBank): one kind of file sent to (or fetched from) the bank,
	/// with its EBICS order type and the file's path.
	/// </summary>
	[Serializable]
	public sealed class BkEServiceBankObject : VallaraBaseObject, BkEServiceBank
	{
		[Serializable]
		public sealed class Factory : BkEServiceBankModel
		{
			/// <summary>
			/// Gives the framework the table name "BkEServiceBank"; the bank's CreateServiceBank
			/// obtains rows of this type through the manager.
			/// </summary>
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkEServiceBankObject), "BkEServiceBank") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new BkEServiceBankObject(this, mainMng); }
		}

		private BkEServiceBankObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IBkEMainManager IBkEEbicsTransactable.MainManager { get { return (IBkEMainManager)MainManager; } }

		/// <summary>
		/// Same key scheme as the bank: ClefPrimaire repeats InstanceId, and the manager's
		/// DeleteServiceBank uses the object itself.
		/// </summary>
		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public Guid ClefPrimaire { get { return InstanceId; } }
		public string NomService { get { return StringPropertyValue(_f.NomServiceProperty); } set { SetStringPropertyValue(_f.NomServiceProperty, value); } }
		public string CheminFichier { get { return StringPropertyValue(_f.CheminFichierProperty); } set { SetStringPropertyValue(_f.CheminFichierProperty, value); } }
		public BkETypeSens Mode { get { return (BkETypeSens)EnumPropertyValue(_f.ModeProperty); } set { SetEnumPropertyValue(_f.ModeProperty, value); } }
		public string TypeService { get { return StringPropertyValue(_f.TypeServiceProperty); } set { SetStringPropertyValue(_f.TypeServiceProperty, value); } }
		public Guid? InstanceIdTypeFichier { get { return NullableGuidPropertyValue(_f.InstanceIdTypeFichierProperty); } set { SetPropertyValue(_f.InstanceIdTypeFichierProperty, value); } }
		/// <summary>
		/// The bank's key, used by the manager's LienBanque lookups. The BankEbics setter writes
		/// it, and it is the only link from a service to its bank.
		/// </summary>
		public Guid IdentifiantBanque { get { return GuidPropertyValue(_f.IdentifiantBanqueProperty); } set { SetGuidPropertyValue(_f.IdentifiantBanqueProperty, value); } }
		public string TypeEbics { get { return StringPropertyValue(_f.TypeEbicsProperty); } set { SetStringPropertyValue(_f.TypeEbicsProperty, value); } }
		public bool Test { get { return BooleanPropertyValue(_f.TestProperty); } set { SetBooleanPropertyValue(_f.TestProperty, value); } }
		public string NomMdp { get { return StringPropertyValue(_f.NomMdpProperty); } set { SetStringPropertyValue(_f.NomMdpProperty, value); } }
		public bool PrintAfterTransmis { get { return BooleanPropertyValue(_f.PrintAfterTransmisProperty); } set { SetBooleanPropertyValue(_f.PrintAfterTransmisProperty, value); } }
		public bool IsSupCRLF { get { return BooleanPropertyValue(_f.IsSupCRLFProperty); } set { SetBooleanPropertyValue(_f.IsSupCRLFProperty, value); } }
		public bool ParamOptionH003Enable { get { return BooleanPropertyValue(_f.ParamOptionH003EnableProperty); } set { SetBooleanPropertyValue(_f.ParamOptionH003EnableProperty, value); } }
		public bool AddCrLF { get { return BooleanPropertyValue(_f.AddCrLFProperty); } set { SetBooleanPropertyValue(_f.AddCrLFProperty, value); } }
		public bool AddCrLfCFonb { get { return BooleanPropertyValue(_f.AddCrLfCFonbProperty); } set { SetBooleanPropertyValue(_f.AddCrLfCFonbProperty, value); } }
		/// <summary>
		/// Setting BankEbics writes only IdentifiantBanque from the bank's key, so a null bank
		/// throws NullReferenceException. The getter resolves the related row through the
		/// framework.
		/// </summary>
		public BkEBankEbics BankEbics { get { return (BkEBankEbics)GetPropertyValue(_f.BankEbicsProperty); } set { IdentifiantBanque = value.ClefPrimaire; } }
		/// <summary>
		/// Unlike BankEbics, TypeFichier accepts null: _id turns it into a null
		/// InstanceIdTypeFichier.
		/// </summary>
		public BkETypeFichier TypeFichier { get { return (BkETypeFichier)GetPropertyValue(_f.TypeFichierProperty); } set { InstanceIdTypeFichier = BkEBankEbicsObject._id(value); } }
		public VallaraList<BkESessionService> SessionService { get { return (VallaraList<BkESessionService>)CollectionPropertyValue(_f.SessionServiceProperty); } }
		public VallaraList<BkEParamOptionH003> ParamOptionH003 { get { return (VallaraList<BkEParamOptionH003>)CollectionPropertyValue(_f.ParamOptionH003Property); } }
		public VallaraList<BkERegleDeSignature> ReglesDeSignature { get { return (VallaraList<BkERegleDeSignature>)CollectionPropertyValue(_f.ReglesDeSignatureProperty); } }

		/// <summary>
		/// When the getter finds no related bank, BankState is Unknow and BankName is an empty
		/// string, not an exception.
		/// </summary>
		public BkEBankState BankState { get { BkEBankEbics bank = BankEbics; return bank == null ? BkEBankState.Unknow : bank.StatusBank; } }
		public string BankName { get { BkEBankEbics bank = BankEbics; return bank == null ? "" : bank.Nom; } }
		/// <summary>
		/// Both checks touch the file system on every read. IsEmptyFile is true for a missing or
		/// unset path as well as for a zero-length file.
		/// </summary>
		public bool IsFileExist { get { return !string.IsNullOrEmpty(CheminFichier) && System.IO.File.Exists(CheminFichier); } }
		public bool IsEmptyFile { get { return !IsFileExist || new System.IO.FileInfo(CheminFichier).Length == 0; } }
		/// <summary>
		/// Counts the signature rules collection; the value is not stored as a column.
		/// </summary>
		public int NbSignaturesReel { get { return ReglesDeSignature.Count; } }

		/// <summary>
		/// Writes the twelve columns without a scope of its own; CreateServiceBank and
		/// UpdateServiceBank both call it inside theirs. The single ajoutCRLF flag is written to
		/// both AddCrLF and AddCrLfCFonb.
		/// </summary>
		internal void Set(string nom, string typeFichier, string cheminFichier, string typeEbics, bool test, BkETypeSens mode, string mdpCode, bool print, BkETypeFichier tf, bool crlf, bool paramH003, bool ajoutCRLF)
		{
			NomService = nom;
			TypeService = typeFichier;
			CheminFichier = cheminFichier;
			TypeEbics = typeEbics;
			Test = test;
			Mode = mode;
			NomMdp = mdpCode;
			PrintAfterTransmis = print;
			// Goes through the TypeFichier setter, which stores only the key of tf, with null
			// allowed.
			TypeFichier = tf;
			IsSupCRLF = crlf;
			ParamOptionH003Enable = paramH003;
			AddCrLF = ajoutCRLF;
			AddCrLfCFonb = ajoutCRLF;
		}

		/// <summary>
		/// Changes the same columns as CreateServiceBank on an existing row, in one committed
		/// scope. The link to the bank is not changed here.
		/// </summary>
		public BkEServiceBank UpdateServiceBank(string nom, string typeFichier, string CheminFichier, string typeEbics, bool test, BkETypeSens mode, string mdpCode, bool print, BkETypeFichier tf, bool crlf, bool paramH003, bool AjoutCRLF)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				Set(nom, typeFichier, CheminFichier, typeEbics, test, mode, mdpCode, print, tf, crlf, paramH003, AjoutCRLF);
				scope.Commit();
			}
			return this;
		}

		/// <summary>
		/// Returns the first link in this service's collection whose InstanceService equals the
		/// argument, or null.
		/// </summary>
		public BkESessionService GetFromSessionService(Guid instanceService)
		{
			foreach (BkESessionService link in SessionService)
				if (link.InstanceService == instanceService)
					return link;
			return null;
		}

		/// <summary>
		/// From here to the end of the class, every member throws NotSupportedException on each
		/// call.
		/// </summary>
		public BkEParamOptionH003 GetFromParamOptionH003(Guid? instanceIdExternService) { throw new NotSupportedException("BkEServiceBank.GetFromParamOptionH003 is not used by this program"); }
		public bool DeleteRegle(Guid instanceIdRegle) { throw new NotSupportedException("BkEServiceBank.DeleteRegle is not used by this program"); }
		public VallaraList<BkESignataire> Signataire { get { throw new NotSupportedException("BkEServiceBank.Signataire is not used by this program"); } }
		public BkERegleDeSignature AddSignataire(BkESignataire signataire) { throw new NotSupportedException("BkEServiceBank.AddSignataire is not used by this program"); }
		public BkERegleDeSignature CreateLinkToSignataire(BkESignataire signataire1, BkESignataire signataire2, string montant) { throw new NotSupportedException("BkEServiceBank.CreateLinkToSignataire is not used by this program"); }
		public BkERegleDeSignature ModifyRegle(BkERegleDeSignature regle, BkESignataire signataire1, BkESignataire signataire2, string montant) { throw new NotSupportedException("BkEServiceBank.ModifyRegle is not used by this program"); }
		public BkERegleDeSignature GetFromReglesDeSignature(Guid idSignataire1, Guid? idSignataire2) { throw new NotSupportedException("BkEServiceBank.GetFromReglesDeSignature is not used by this program"); }
	}

	/// <summary>
	/// A session (table BkESession): a time window of the day in which its services are sent, with a
	/// number of tries.
	/// </summary>
	[Serializable]
	public sealed class BkESessionObject : VallaraBaseObject, BkESession
	{
		[Serializable]
		public sealed class Factory : BkESessionModel
		{
			/// <summary>
			/// Gives the framework the table name "BkESession"; rows are created through the
			/// manager's CreateSession.
			/// </summary>
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkESessionObject), "BkESession") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new BkESessionObject(this, mainMng); }
		}

		private BkESessionObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IBkEMainManager IBkEEbicsTransactable.MainManager { get { return (IBkEMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public Guid ClefPrimaire { get { return InstanceId; } }
		public string NomSession { get { return StringPropertyValue(_f.NomSessionProperty); } set { SetStringPropertyValue(_f.NomSessionProperty, value); } }
		/// <summary>
		/// Holds the repetition count that UpdateSession receives.
		/// </summary>
		public int NbTentative { get { return IntPropertyValue(_f.NbTentativeProperty); } set { SetIntPropertyValue(_f.NbTentativeProperty, value); } }
		public VallaraTime HeureDeb { get { return TimePropertyValue(_f.HeureDebProperty); } set { SetTimePropertyValue(_f.HeureDebProperty, value); } }
		public VallaraTime HeureFin { get { return TimePropertyValue(_f.HeureFinProperty); } set { SetTimePropertyValue(_f.HeureFinProperty, value); } }
		public VallaraList<BkESessionService> SessionService { get { return (VallaraList<BkESessionService>)CollectionPropertyValue(_f.SessionServiceProperty); } }

		/// <summary>
		/// Overwrites all four columns in one scope, with no check on the order of the two hours.
		/// Returns this object so calls can be chained.
		/// </summary>
		public BkESession UpdateSession(string nomSession, int repetition, VallaraTime heureDeb, VallaraTime heureFin)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				NomSession = nomSession;
				NbTentative = repetition;
				HeureDeb = heureDeb;
				HeureFin = heureFin;
				scope.Commit();
			}
			return this;
		}

		/// <summary>
		/// Scans this session's links and returns the first whose InstanceSession equals the
		/// argument, or null.
		/// </summary>
		public BkESessionService GetFromSessionService(Guid instanceSession)
		{
			foreach (BkESessionService link in SessionService)
				if (link.InstanceSession == instanceSession)
					return link;
			return null;
		}
	}

	/// <summary>
	/// A service of a session at its place in the session (table BkESessionService).
	/// </summary>
	[Serializable]
	public sealed class BkESessionServiceObject : VallaraBaseObject, BkESessionService
	{
		[Serializable]
		public sealed class Factory : BkESessionServiceModel
		{
			/// <summary>
			/// Gives the framework the table name "BkESessionService" for the link rows between
			/// sessions and services.
			/// </summary>
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkESessionServiceObject), "BkESessionService") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new BkESessionServiceObject(this, mainMng); }
		}

		private BkESessionServiceObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IBkEMainManager IBkEEbicsTransactable.MainManager { get { return (IBkEMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public Guid ClefPrimaire { get { return InstanceId; } }
		/// <summary>
		/// The two keys of the link. The relation properties ServiceBank and Session below resolve
		/// them, and the manager's service lookup filters on InstanceService.
		/// </summary>
		public Guid InstanceService { get { return GuidPropertyValue(_f.InstanceServiceProperty); } set { SetGuidPropertyValue(_f.InstanceServiceProperty, value); } }
		public Guid InstanceSession { get { return GuidPropertyValue(_f.InstanceSessionProperty); } set { SetGuidPropertyValue(_f.InstanceSessionProperty, value); } }
		public int Indice { get { return IntPropertyValue(_f.IndiceProperty); } set { SetIntPropertyValue(_f.IndiceProperty, value); } }
		/// <summary>
		/// Both relation setters write only the key of the given object. A null argument throws
		/// NullReferenceException, so UpdateSessionService needs both a session and a service.
		/// </summary>
		public BkEServiceBank ServiceBank { get { return (BkEServiceBank)GetPropertyValue(_f.ServiceBankProperty); } set { InstanceService = value.InstanceId; } }
		public BkESession Session { get { return (BkESession)GetPropertyValue(_f.SessionProperty); } set { InstanceSession = value.InstanceId; } }
		/// <summary>
		/// These name getters return an empty string when the related row cannot be resolved,
		/// instead of throwing.
		/// </summary>
		public string NomService { get { BkEServiceBank s = ServiceBank; return s == null ? "" : s.NomService; } }
		public string NomBanque { get { BkEServiceBank s = ServiceBank; return s == null ? "" : s.BankName; } }
		public string NomSession { get { BkESession s = Session; return s == null ? "" : s.NomSession; } }

		/// <summary>
		/// Sets the session, then the service, then the position, in one scope committed at the
		/// end. A null session or service throws before Commit, and the scope is disposed
		/// uncommitted.
		/// </summary>
		public BkESessionService UpdateSessionService(BkESession session, BkEServiceBank serviceEbics, int indice)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				Session = session;
				ServiceBank = serviceEbics;
				Indice = indice;
				scope.Commit();
			}
			return this;
		}
	}

	/// <summary>
	/// One transfer of a service to its bank (table BkEHistoriqueConnexion): its state, its order id,
	/// the file sent, the bank's answer.
	/// </summary>
	[Serializable]
	public sealed class BkEHistoriqueConnexionObject : VallaraBaseObject, BkEHistoriqueConnexion
	{
		[Serializable]
		public sealed class Factory : BkEHistoriqueConnexionModel
		{
			/// <summary>
			/// Gives the framework the table name "BkEHistoriqueConnexion"; the manager's
			/// CreateHistoriqueConnexion overloads fill these rows.
			/// </summary>
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkEHistoriqueConnexionObject), "BkEHistoriqueConnexion") { }
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new BkEHistoriqueConnexionObject(this, mainMng); }
		}

		private BkEHistoriqueConnexionObject(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
		private Factory _f { get { return (Factory)GetFactory(); } }

		IBkEMainManager IBkEEbicsTransactable.MainManager { get { return (IBkEMainManager)MainManager; } }

		public Guid InstanceId { get { return GuidPropertyValue(_f.InstanceIdProperty); } }
		public Guid ClefPrimaire { get { return InstanceId; } }
		/// <summary>
		/// Key of the service the transfer belongs to. UpdateHistoriqueConnexion writes it, and
		/// Mode looks it up again on each read.
		/// </summary>
		public Guid InstanceIdService { get { return GuidPropertyValue(_f.InstanceIdServiceProperty); } set { SetGuidPropertyValue(_f.InstanceIdServiceProperty, value); } }
		public BkEEtatTransfert EtatTransfert { get { return (BkEEtatTransfert)EnumPropertyValue(_f.EtatTransfertProperty); } set { SetEnumPropertyValue(_f.EtatTransfertProperty, value); } }
		/// <summary>
		/// Stays null for a transfer that was not attached to a session; the manager's session
		/// overload sets it together with NomSession.
		/// </summary>
		public Guid? InstanceSession { get { return NullableGuidPropertyValue(_f.InstanceSessionProperty); } set { SetPropertyValue(_f.InstanceSessionProperty, value); } }
		public string LibelleErreur { get { return StringPropertyValue(_f.LibelleErreurProperty); } set { SetStringPropertyValue(_f.LibelleErreurProperty, value); } }
		/// <summary>
		/// Rewritten by SetState and UpdateHistoriqueConnexion. It is also the sort key of the
		/// manager's query-context timestamp listing.
		/// </summary>
		public VallaraTimestamp LastModificationStamp { get { return TimestampPropertyValue(_f.LastModificationStampProperty); } set { SetTimestampPropertyValue(_f.LastModificationStampProperty, value); } }
		public string LibelleConnexion { get { return StringPropertyValue(_f.LibelleConnexionProperty); } set { SetStringPropertyValue(_f.LibelleConnexionProperty, value); } }
		public string NomService { get { return StringPropertyValue(_f.NomServiceProperty); } set { SetStringPropertyValue(_f.NomServiceProperty, value); } }
		public string NomBanque { get { return StringPropertyValue(_f.NomBanqueProperty); } set { SetStringPropertyValue(_f.NomBanqueProperty, value); } }
		public string NomSession { get { return StringPropertyValue(_f.NomSessionProperty); } set { SetStringPropertyValue(_f.NomSessionProperty, value); } }
		public Guid? InstanceIdHistorique { get { return NullableGuidPropertyValue(_f.InstanceIdHistoriqueProperty); } set { SetPropertyValue(_f.InstanceIdHistoriqueProperty, value); } }
		public string FileName { get { return StringPropertyValue(_f.FileNameProperty); } set { SetStringPropertyValue(_f.FileNameProperty, value); } }
		public string OrderId { get { return StringPropertyValue(_f.OrderIdProperty); } set { SetStringPropertyValue(_f.OrderIdProperty, value); } }
		public bool Test { get { return BooleanPropertyValue(_f.TestProperty); } set { SetBooleanPropertyValue(_f.TestProperty, value); } }
		public VallaraTimestamp FromDate { get { return TimestampPropertyValue(_f.FromDateProperty); } set { SetTimestampPropertyValue(_f.FromDateProperty, value); } }
		public VallaraTimestamp ToDate { get { return TimestampPropertyValue(_f.ToDateProperty); } set { SetTimestampPropertyValue(_f.ToDateProperty, value); } }
		public string Commentaire { get { return StringPropertyValue(_f.CommentaireProperty); } set { SetStringPropertyValue(_f.CommentaireProperty, value); } }
		/// <summary>
		/// Written once by the manager at creation; neither update method here touches it.
		/// </summary>
		public VallaraTimestamp CreationStamp { get { return TimestampPropertyValue(_f.CreationStampProperty); } set { SetTimestampPropertyValue(_f.CreationStampProperty, value); } }
		public VallaraTimestamp ModificationStamp { get { return TimestampPropertyValue(_f.ModificationStampProperty); } set { SetTimestampPropertyValue(_f.ModificationStampProperty, value); } }
		public string IdCmd { get { return StringPropertyValue(_f.IdCmdProperty); } set { SetStringPropertyValue(_f.IdCmdProperty, value); } }
		public string TransactionId { get { return StringPropertyValue(_f.TransactionIdProperty); } set { SetStringPropertyValue(_f.TransactionIdProperty, value); } }
		public string PartnerID { get { return StringPropertyValue(_f.PartnerIDProperty); } set { SetStringPropertyValue(_f.PartnerIDProperty, value); } }
		public string HostID { get { return StringPropertyValue(_f.HostIDProperty); } set { SetStringPropertyValue(_f.HostIDProperty, value); } }
		public string TypeFichier { get { return StringPropertyValue(_f.TypeFichierProperty); } set { SetStringPropertyValue(_f.TypeFichierProperty, value); } }
		public string Nonce { get { return StringPropertyValue(_f.NonceProperty); } set { SetStringPropertyValue(_f.NonceProperty, value); } }
		public VallaraTimestamp DateProtocole { get { return TimestampPropertyValue(_f.DateProtocoleProperty); } set { SetTimestampPropertyValue(_f.DateProtocoleProperty, value); } }
		public string FileTemp { get { return StringPropertyValue(_f.FileTempProperty); } set { SetStringPropertyValue(_f.FileTempProperty, value); } }
		public string FileTempName { get { return StringPropertyValue(_f.FileTempNameProperty); } set { SetStringPropertyValue(_f.FileTempNameProperty, value); } }
		/// <summary>
		/// Setting Sauvegarde stores only its key in InstanceIdHistorique, and null clears it.
		/// </summary>
		public BkESauvegarde Sauvegarde { get { return (BkESauvegarde)GetPropertyValue(_f.SauvegardeProperty); } set { InstanceIdHistorique = BkEBankEbicsObject._id(value); } }
		public VallaraList<BkESignature> Signature { get { return (VallaraList<BkESignature>)CollectionPropertyValue(_f.SignatureProperty); } }

		/// <summary>The direction of the service of the transfer.</summary>
		public string Mode
		{
			// Looks the service up through the bank manager on every read and returns its Mode
			// enum name. Returns an empty string when no service row has that key.
			get
			{
				BkEServiceBank service = ((IBkEMainManager)MainManager).BankManager.GetServiceBank(InstanceIdService);
				return service == null ? "" : service.Mode.ToString();
			}
		}

		/// <summary>
		/// Fini and Erreur are the two end states. Every other state, including the AFaire given at
		/// creation, counts as not final.
		/// </summary>
		public bool IsFinal { get { return EtatTransfert == BkEEtatTransfert.Fini || EtatTransfert == BkEEtatTransfert.Erreur; } }
		public int NbSignataire { get { return Signature.Count; } }

		private static VallaraTimestamp _stamp(DateTime value)
		{
			return (VallaraTimestamp)VallaraTimestamp.DefaultDomain.ConvertValue(value);
		}

		/// <summary>
		/// Changes only the state. Both modification stamps receive one DateTime.Now reading, so
		/// they stay equal.
		/// </summary>
		public void SetState(BkEEtatTransfert newState)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				EtatTransfert = newState;
				LastModificationStamp = _stamp(DateTime.Now);
				ModificationStamp = LastModificationStamp;
				scope.Commit();
			}
		}

		/// <summary>
		/// Updates one transfer in one scope. A null serviceEbics keeps the service key and names,
		/// a null libelle becomes an empty string, a null realName keeps FileName, and a missing
		/// date keeps DateProtocole. transactionId, nonce and OrderId are always overwritten, null
		/// included.
		/// </summary>
		public BkEHistoriqueConnexion UpdateHistoriqueConnexion(BkEServiceBank serviceEbics, BkEEtatTransfert etat, string libelle, string realName, bool isTest, string transactionId, string nonce, DateTime? dateProtocolaire, string OrderId)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				if (serviceEbics != null)
				{
					InstanceIdService = serviceEbics.InstanceId;
					NomService = serviceEbics.NomService;
					NomBanque = serviceEbics.BankName;
					TypeFichier = serviceEbics.TypeEbics;
				}
				EtatTransfert = etat;
				LibelleErreur = libelle ?? "";
				if (realName != null)
					FileName = realName;
				Test = isTest;
				TransactionId = transactionId;
				Nonce = nonce;
				if (dateProtocolaire.HasValue)
					DateProtocole = _stamp(dateProtocolaire.Value);
				// this. is needed because the parameter OrderId hides the property of the same
				// name.
				this.OrderId = OrderId;
				// Both stamps take a single DateTime.Now reading, so they are equal after every
				// call.
				LastModificationStamp = _stamp(DateTime.Now);
				ModificationStamp = LastModificationStamp;
				scope.Commit();
			}
			return this;
		}

		/// <summary>
		/// Stores the path of the temporary file and the path of its list together, in their own
		/// scope, without touching the stamps or the state.
		/// </summary>
		public void UpdateHistoriqueConnexionFileTemp(string fileNameTemp, string fileNameListTemp)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
			{
				FileTemp = fileNameTemp;
				FileTempName = fileNameListTemp;
				scope.Commit();
			}
		}

		/// <summary>
		/// Throws NotSupportedException on every call.
		/// </summary>
		public BkESignature GetFromSignature(Guid? identifiantTransfert) { throw new NotSupportedException("BkEHistoriqueConnexion.GetFromSignature is not used by this program"); }
	}

	/// <summary>
	/// The entities of the bank model that this program stores but does not handle itself (file types,
	/// certificates, views, backups, configuration, H003 options, signatures, signatories and their
	/// links and rules): their tables are made with the others.
	/// </summary>
	[Serializable]
	public sealed class BkEStoredObject : VallaraBaseObject
	{
		/// <summary>
		/// The constructor is private. The nested factories reach it through New, which they can
		/// call because they are nested in this class.
		/// </summary>
		private BkEStoredObject(VallaraBaseObject.Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }

		internal static VallaraBaseObject New(VallaraBaseObject.Factory factory, VallaraMainManager mainMng) { return new BkEStoredObject(factory, mainMng); }

		/// <summary>
		/// Each factory pairs a model type with a table name and builds a BkEStoredObject. The ten
		/// tables therefore share this one class and expose only the base object's members.
		/// </summary>
		public sealed class TypeFichierFactory : BkETypeFichierModel { internal TypeFichierFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkETypeFichier") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class CertificatX509Factory : BkECertificatX509Model { internal CertificatX509Factory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkECertificatX509") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class BankVisuelFactory : BkEBankVisuelModel { internal BankVisuelFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkEBankVisuel") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class SauvegardeFactory : BkESauvegardeModel { internal SauvegardeFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkESauvegarde") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class BanckConfigurationFactory : BkEBanckConfigurationModel { internal BanckConfigurationFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkEBanckConfiguration") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class ParamOptionH003Factory : BkEParamOptionH003Model { internal ParamOptionH003Factory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkEParamOptionH003") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class SignatureFactory : BkESignatureModel { internal SignatureFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkESignature") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class SignataireFactory : BkESignataireModel { internal SignataireFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkESignataire") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class BankEbicsToSignataireLinkFactory : BkEBankEbicsToSignataireLinkModel { internal BankEbicsToSignataireLinkFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkEBankEbicsToSignataireLink") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
		public sealed class RegleDeSignatureFactory : BkERegleDeSignatureModel { internal RegleDeSignatureFactory(VallaraBaseWorld w) : base(w, typeof(BkEStoredObject), "BkERegleDeSignature") { } public override VallaraBaseObject NewInstance(VallaraMainManager m) { return New(this, m); } }
	}
}
