/*
 * Reaches an external adaptor framework entirely through reflection, with no compile-time
 * reference to its types. Each Connect method resolves types by ProgID, creates a shell adaptor
 * manager and sets its "launchArgs" option. It then picks one adaptor out of the manager's
 * Adaptors collection by the adaptor's ToString text. The adaptor, its Type and the info objects
 * it creates are kept in fields, and the forwarding properties and service calls below use
 * GetProperty, GetMethod and Invoke on those fields. A service's calls work only after its Connect
 * method has filled those fields. The Create methods let exceptions through, while the post, query
 * and connect methods catch them and return null, an empty string, false or a fixed code.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

namespace Eai.Sage.Wrapper
{
    namespace Command
    {
        /// <summary>
        /// One instance can hold several service connections at once. The declaration, archive and
        /// invoice connections all replace the shared _shellAdaptorManager, and every Connect
        /// method replaces _applicationInfo and _portalInfo, so the AI and PI properties that read
        /// those two fields act on whichever connection ran last.
        /// </summary>
        internal class WelviRixWrapper
        {
            /// <summary>
            /// These ProgIDs name classes of the install folder (see ProgIdTypes). ProgIdTypes.GetTypeFromProgID
            /// returns null for an unknown ProgID, and Activator.CreateInstance then throws.
            /// </summary>
            internal static string KeyShellAdaptorManager = "Eai.Shell.Adaptor.EaiAdaptorManager";
            internal static string KeyShellApplicationInfo = "Eai.Shell.Adaptor.EaiApplicationInfo";
            internal static string KeyShellPortalInfo = "Eai.Shell.Adaptor.EaiPortalInfo";

            /// <summary>
            /// ConnectCOMObjectDeclaratif resolves these declaration keys together with the shell
            /// keys. _typeDeclarationInfo drives the DI properties, and _typeDeclarationPeriod
            /// supplies the module searched by GetValueEnumDeclaration.
            /// </summary>
            internal static string KeyDeclarationInfo = "Eai.Services.Declarations.Protocol.DeclarationInfo";
            internal static string KeyDeclarationProductInfo = "Eai.Services.Declarations.Protocol.ProductInfo";
            internal static string KeyDeclarationTaxDebtorInfo = "Eai.Services.Declarations.Protocol.TaxDebtorInfo";
            internal static string KeyDeclarationPeriod = "Eai.Services.Declarations.Protocol.Period";

            /// <summary>
            /// ConnectCOMObjectFacturage resolves this key. Its module is also where
            /// GetValueEnumFacturage looks for the invoice status and type-code enums.
            /// </summary>
            internal static string KeyFacturageInfo = "Eai.Services.Facturage.Protocol.InvoiceInfo";

            /// <summary>
            /// ConnectCOMObjectEbics resolves these bank-transfer keys. The BankEbicsOrder type's
            /// module is searched by GetValueEnumEbics.
            /// </summary>
            internal static string KeyEbicsOrderPaie = "Eai.Services.BankEbics.Protocol.BankEbicsOrderPaie";
            internal static string KeyEbicsOrder = "Eai.Services.BankEbics.Protocol.BankEbicsOrder";
            internal static string KeyEbicsDefineBank = "Eai.Services.BankEbics.Protocol.BankEbicsInfo";
            internal static string KeyEbicsHistoriquesInfo = "Eai.Services.BankEbics.Protocol.HistoriquesInfo";
            internal static string KeyEbicsHistoriqueInfo = "Eai.Services.BankEbics.Protocol.HistoriqueInfo";

            internal static string KeyArchiveInfo = "Eai.Services.Archives.Protocol.ArchivesInfo";
            internal static string KeyArchivePeriod = "Eai.Services.BankEbics.Archives.PeriodArchive";
            internal static string KeyArchiveTaxDebtorInfo = "Eai.Services.Archives.Protocol.TaxDebtorInfoArchive";

            /// <summary>
            /// These Type fields are filled by the Connect methods, and the forwarding properties
            /// call GetProperty on them. If a property is used before its Connect method has run,
            /// its Type is still null and the GetProperty call throws NullReferenceException.
            /// </summary>
            private Type _typeShellAdaptorManager;
            private Type _typeShellApplicationInfo;
            private Type _typeShellPortalInfo;

            /// <summary>
            /// Created by the declaration, archive and invoice connections, and each of those calls
            /// replaces the instance left by an earlier one. The bank-transfer connection keeps its
            /// own manager in _ebicsAdaptorManager instead.
            /// </summary>
            private object _shellAdaptorManager;

            /// <summary>
            /// Both are read from the current manager's ApplicationInfo and PortalInfo properties.
            /// PortalInfo is read only when ApplicationInfo came back non-null, so after a failed
            /// read _portalInfo keeps its earlier value.
            /// </summary>
            private object _applicationInfo;
            private object _portalInfo;

            private Type _typeDeclarationInfo;
            /// <summary>
            /// Taken from the found adaptor instance with GetType, not from a ProgID. Every
            /// declaration Create and Post method looks up its method on this type.
            /// </summary>
            private Type _typeDeclarationAdaptor;
            private Type _typeDeclarationProductInfo;
            private Type _typeDeclarationTaxDebtorInfo;
            private Type _typeDeclarationPeriod;

            /// <summary>
            /// Created through the adaptor's CreateDeclarationInfo during the declaration
            /// connection. The DI properties read and write this object, and replacing it through
            /// DeclarationInfo changes what they act on.
            /// </summary>
            private object _declarationInfo;

            private object _declarationAdaptor;
            /// <summary>
            /// Created with Activator in the declaration connection. The shown code only tests it
            /// for null there, and a null value makes the connection report false.
            /// </summary>
            private object _declarationProductInfo;

            /// <summary>
            /// Gives direct access to the object behind the DI properties. A caller can pass it to
            /// PostDeclaration after filling it through those properties.
            /// </summary>
            public object DeclarationInfo
            {
                get
                {
                    return _declarationInfo;
                }
                set
                {
                    _declarationInfo = value;
                }
            }

            private Type _typeFacturageInfo;
            /// <summary>
            /// As with the declaration adaptor, this Type comes from the adaptor instance found in
            /// the manager's Adaptors collection.
            /// </summary>
            private Type _typeFacturageAdaptor;

            /// <summary>
            /// Created through the adaptor's CreateInvoiceInfo when the invoice connection
            /// succeeds. The Fact properties all read and write this object through
            /// _typeFacturageInfo.
            /// </summary>
            private object _facturageInfo;
            private object _facturageAdaptor;

            public object FacturageInfo
            {
                get
                {
                    return _facturageInfo;
                }
                set
                {
                    _facturageInfo = value;
                }
            }

            public object FacturageAdaptor
            {
                get
                {
                    return _facturageAdaptor;
                }
            }

            /// <summary>
            /// Pattern shared by the forwarding properties: look up the named public property on
            /// the stored Type, then read or write it on the stored instance. The string cast
            /// throws InvalidCastException if the underlying property holds another type.
            /// </summary>
            public string FactCommentInfo
            {
                get
                {
                    return (string)_getMember(this._facturageInfo, this._typeFacturageInfo, "Comment");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "Comment", value);
                }
            }

            public string FactBodyInfo
            {
                get
                {
                    return (string)_getMember(this._facturageInfo, this._typeFacturageInfo, "EInvoice");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "EInvoice", value);
                }
            }

            public string FactErrorMessageInfo
            {
                get
                {
                    return (string)_getMember(this._facturageInfo, this._typeFacturageInfo, "ErrorMessage");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "ErrorMessage", value);
                }
            }

            /// <summary>
            /// Returned and accepted as object with no cast, so whatever type the invoice info uses
            /// for this member passes through unchanged.
            /// </summary>
            public object FactOpCoCodeInfo
            {
                get
                {
                    return _getMember(this._facturageInfo, this._typeFacturageInfo, "OpCoCode");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "OpCoCode", value);
                }
            }

            public object FactInvoiceGuidInfo
            {
                get
                {
                    return _getMember(this._facturageInfo, this._typeFacturageInfo, "InvoiceGuid");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "InvoiceGuid", value);
                }
            }

            /// <summary>
            /// The getter unboxes the reflected value to int. A null value throws
            /// NullReferenceException here, because unboxing null cannot produce an int.
            /// </summary>
            public int FactErrorCodeInfo
            {
                get
                {
                    return (int)_getMember(this._facturageInfo, this._typeFacturageInfo, "ErrorCode");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "ErrorCode", value);
                }
            }

            public string FactPartyName
            {
                get
                {
                    return (string)_getMember(this._facturageInfo, this._typeFacturageInfo, "PartyName");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "PartyName", value);
                }
            }

            public string FactPartyId
            {
                get
                {
                    return (string)_getMember(this._facturageInfo, this._typeFacturageInfo, "PartyId");
                }
                set
                {
                    _setMember(this._facturageInfo, this._typeFacturageInfo, "PartyId", value);
                }
            }

            /// <summary>
            /// Type of the pay order created by CreateEbicsOrderPaye. The OTP properties reflect on
            /// this type.
            /// </summary>
            private Type _typeEbicsOrderPaye;

            private Type _typeEbicsOrder;
            private Type _typeEbicsDefineBank;
            private Type _typeEbicsAdaptor;
            private Type _typeEbicsHistoriquesInfo;
            private Type _typeEbicsHistoriqueInfo;

            /// <summary>
            /// The bank-transfer connection creates _ebicsOrder and _ebicsOrderPaye. In this class
            /// the other three are assigned only through their public setters.
            /// </summary>
            private object _ebicsDefineBank;
            private object _ebicsOrder;
            private object _ebicsHistoriquesInfo;
            private object _ebicsHistoriqueInfo;
            private object _ebicsOrderPaye;

            private object _ebicsAdaptorManager;
            private object _ebicsAdaptor;

            /// <summary>
            /// WizardBank passes this object to the adaptor, and the BEI properties read and write
            /// it. It must therefore be set before either is used.
            /// </summary>
            public object EbicsDefineBank
            {
                get
                {
                    return _ebicsDefineBank;
                }
                set
                {
                    _ebicsDefineBank = value;
                }
            }

            public object EbicsOrder
            {
                get
                {
                    return _ebicsOrder;
                }
                set
                {
                    _ebicsOrder = value;
                }
            }

            public object EbicsHistoriquesInfo
            {
                get
                {
                    return _ebicsHistoriquesInfo;
                }
                set
                {
                    _ebicsHistoriquesInfo = value;
                }
            }

            /// <summary>
            /// Points the HI properties at one history entry. Assigning a different object here
            /// changes which entry those properties read and write.
            /// </summary>
            public object EbicsHistoriqueInfo
            {
                get
                {
                    return _ebicsHistoriqueInfo;
                }
                set
                {
                    _ebicsHistoriqueInfo = value;
                }
            }

            public object EbicsOrderPaye
            {
                get
                {
                    return _ebicsOrderPaye;
                }
                set
                {
                    _ebicsOrderPaye = value;
                }
            }

            /// <summary>
            /// Filled by ConnectCOMObjectArchive. _typeArchiveInfo serves both the AICommentaire
            /// group of properties and the module lookups for archive info.
            /// </summary>
            private Type _typeArchiveInfo;
            private Type _typeArchivePeriod;
            private Type _typeArchiveTaxDebtorInfo;
            private Type _typeArchiveAdaptor;

            private object _archiveInfo;
            private object _archivePeriod;
            private object _archiveTaxDebtorInfo;

            private object _archiveAdaptorManager;
            /// <summary>
            /// Found in the manager's Adaptors collection by ConnectCOMObjectArchive. Its runtime
            /// Type becomes _typeArchiveAdaptor.
            /// </summary>
            private object _archiveAdaptor;

            public object ArchiveInfo
            {
                get
                {
                    return _archiveInfo;
                }
                set
                {
                    _archiveInfo = value;
                }
            }

            /// <summary>
            /// Hold the tax debtors that the declaration and archive connections create from their
            /// siret and company-name arguments.
            /// </summary>
            private object _taxDebtorInfo;
            private object _taxDebtorInfoArchive;

            public object ArchivePeriod
            {
                get
                {
                    return _archivePeriod;
                }
                set
                {
                    _archivePeriod = value;
                }
            }

            public object ArchiveTaxDebtorInfo
            {
                get
                {
                    return _archiveTaxDebtorInfo;
                }
                set
                {
                    _archiveTaxDebtorInfo = value;
                }
            }

            /// <summary>
            /// Reads the shared _applicationInfo, so the result comes from whichever Connect method
            /// last read ApplicationInfo.
            /// </summary>
            public string AIProductId
            {
                get
                {
                    return (string)_getMember(this._applicationInfo, this._typeShellApplicationInfo, "ProductId");
                }
                set
                {
                    _setMember(this._applicationInfo, this._typeShellApplicationInfo, "ProductId", value);
                }
            }

            public string AIProductVersion
            {
                get
                {
                    return (string)_getMember(this._applicationInfo, this._typeShellApplicationInfo, "Version");
                }
                set
                {
                    _setMember(this._applicationInfo, this._typeShellApplicationInfo, "Version", value);
                }
            }

            public string AIName
            {
                get
                {
                    return (string)_getMember(this._applicationInfo, this._typeShellApplicationInfo, "Name");
                }
                set
                {
                    _setMember(this._applicationInfo, this._typeShellApplicationInfo, "Name", value);
                }
            }

            public string AISerialNumber
            {
                get
                {
                    return (string)_getMember(this._applicationInfo, this._typeShellApplicationInfo, "SerialNumber");
                }
                set
                {
                    _setMember(this._applicationInfo, this._typeShellApplicationInfo, "SerialNumber", value);
                }
            }

            /// <summary>
            /// Unlike AIProductId and the other properties reading _applicationInfo, this one and
            /// those after it read _archiveInfo through _typeArchiveInfo. They therefore need
            /// ConnectCOMObjectArchive to have succeeded.
            /// </summary>
            public string AICommentaire
            {
                get
                {
                    return (string)_getMember(this._archiveInfo, this._typeArchiveInfo, "Commentaire");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "Commentaire", value);
                }
            }

            public object AIPeriod
            {
                get
                {
                    return _getMember(this._archiveInfo, this._typeArchiveInfo, "Period");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "Period", value);
                }
            }

            /// <summary>
            /// PostArchive writes TaxDebtorInfoArchive into this member just before it posts, so a
            /// value set here earlier is replaced at post time.
            /// </summary>
            public object AITaxDebtorInfo
            {
                get
                {
                    return _getMember(this._archiveInfo, this._typeArchiveInfo, "TaxDebtorInfo");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "TaxDebtorInfo", value);
                }
            }

            public object AISourceData
            {
                get
                {
                    return _getMember(this._archiveInfo, this._typeArchiveInfo, "SourceData");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "SourceData", value);
                }
            }

            public string AIStatusLabel
            {
                get
                {
                    return (string)_getMember(this._archiveInfo, this._typeArchiveInfo, "StatusLabel");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "StatusLabel", value);
                }
            }

            public string AISourceArchive
            {
                get
                {
                    return (string)_getMember(this._archiveInfo, this._typeArchiveInfo, "SourceArchive");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "SourceArchive", value);
                }
            }

            public string AITargetArchive
            {
                get
                {
                    return (string)_getMember(this._archiveInfo, this._typeArchiveInfo, "TargetArchive");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "TargetArchive", value);
                }
            }

            public string AIStatus
            {
                get
                {
                    return (string)_getMember(this._archiveInfo, this._typeArchiveInfo, "Status");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "Status", value);
                }
            }

            public string AITargetTOC
            {
                get
                {
                    return (string)_getMember(this._archiveInfo, this._typeArchiveInfo, "TargetTOC");
                }
                set
                {
                    _setMember(this._archiveInfo, this._typeArchiveInfo, "TargetTOC", value);
                }
            }

            /// <summary>
            /// Set by ConnectCOMObjectArchive from its siret and name arguments. PostArchive copies
            /// it into the archive info before posting.
            /// </summary>
            public object TaxDebtorInfoArchive
            {
                get
                {
                    return _taxDebtorInfoArchive;
                }
                set
                {
                    _taxDebtorInfoArchive = value;
                }
            }

            /// <summary>
            /// The PI properties reflect on the shared _portalInfo. If the last connection could
            /// not read ApplicationInfo, that object may be null or left over from an earlier
            /// connection.
            /// </summary>
            public string PIPortalName
            {
                get
                {
                    return (string)_getMember(this._portalInfo, this._typeShellPortalInfo, "PortalName");
                }
                set
                {
                    _setMember(this._portalInfo, this._typeShellPortalInfo, "PortalName", value);
                }
            }

            public string PILogin
            {
                get
                {
                    return (string)_getMember(this._portalInfo, this._typeShellPortalInfo, "Login");
                }
                set
                {
                    _setMember(this._portalInfo, this._typeShellPortalInfo, "Login", value);
                }
            }

            public string PIPassword
            {
                get
                {
                    return (string)_getMember(this._portalInfo, this._typeShellPortalInfo, "Password");
                }
                set
                {
                    _setMember(this._portalInfo, this._typeShellPortalInfo, "Password", value);
                }
            }

            public string PIEmail
            {
                get
                {
                    return (string)_getMember(this._portalInfo, this._typeShellPortalInfo, "EMail");
                }
                set
                {
                    _setMember(this._portalInfo, this._typeShellPortalInfo, "EMail", value);
                }
            }

            public string PIPhone
            {
                get
                {
                    return (string)_getMember(this._portalInfo, this._typeShellPortalInfo, "Phone");
                }
                set
                {
                    _setMember(this._portalInfo, this._typeShellPortalInfo, "Phone", value);
                }
            }

            /// <summary>
            /// _ebicsDefineBank is null until a caller sets EbicsDefineBank. Reading or writing an
            /// instance property on a null target makes PropertyInfo throw TargetException.
            /// </summary>
            public string BEINomBanque
            {
                get
                {
                    return (string)_getMember(this._ebicsDefineBank, this._typeEbicsDefineBank, "NomBanque");
                }

                set
                {
                    _setMember(this._ebicsDefineBank, this._typeEbicsDefineBank, "NomBanque", value);
                }
            }

            public string BEICodeBanque
            {
                get
                {
                    return (string)_getMember(this._ebicsDefineBank, this._typeEbicsDefineBank, "CodeBanque");
                }

                set
                {
                    _setMember(this._ebicsDefineBank, this._typeEbicsDefineBank, "CodeBanque", value);
                }
            }

            public string BEICodeBic
            {
                get
                {
                    return (string)_getMember(this._ebicsDefineBank, this._typeEbicsDefineBank, "CodeBic");
                }

                set
                {
                    _setMember(this._ebicsDefineBank, this._typeEbicsDefineBank, "CodeBic", value);
                }
            }

            /// <summary>
            /// Act on the pay order that ConnectCOMObjectEbics creates through
            /// CreateBankEbicsOrderPaie. The BEI properties share the "CodeBic" name but act on a
            /// different object.
            /// </summary>
            public string OTPCodeBic
            {
                get
                {
                    return (string)_getMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "CodeBic");
                }

                set
                {
                    _setMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "CodeBic", value);
                }
            }

            public string OTPServiceType
            {
                get
                {
                    return (string)_getMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "ServiceType");
                }

                set
                {
                    _setMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "ServiceType", value);
                }
            }

            public string OTPFileName
            {
                get
                {
                    return (string)_getMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "FileName");
                }

                set
                {
                    _setMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "FileName", value);
                }
            }

            public string OTPComment
            {
                get
                {
                    return (string)_getMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "Comment");
                }

                set
                {
                    _setMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "Comment", value);
                }
            }

            /// <summary>
            /// IsTest is exchanged as a string here. EOIsTest does the same on the plain order.
            /// </summary>
            public string OTPIsTest
            {
                get
                {
                    return (string)_getMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "IsTest");
                }

                set
                {
                    _setMember(this._ebicsOrderPaye, this._typeEbicsOrderPaye, "IsTest", value);
                }
            }

            public object EOOrderType
            {
                get
                {
                    return (string)_getMember(this._ebicsOrder, this._typeEbicsOrder, "OrderType");
                }

                set
                {
                    _setMember(this._ebicsOrder, this._typeEbicsOrder, "OrderType", value);
                }
            }

            /// <summary>
            /// Act on the order created through CreateBankEbicsOrder during the bank-transfer
            /// connection. A caller can hand that order to ExecuteTransfert.
            /// </summary>
            public string EOParameter
            {
                get
                {
                    return (string)_getMember(this._ebicsOrder, this._typeEbicsOrder, "Parameter");
                }

                set
                {
                    _setMember(this._ebicsOrder, this._typeEbicsOrder, "Parameter", value);
                }
            }

            public string EOIsTest
            {
                get
                {
                    return (string)_getMember(this._ebicsOrder, this._typeEbicsOrder, "IsTest");
                }

                set
                {
                    _setMember(this._ebicsOrder, this._typeEbicsOrder, "IsTest", value);
                }
            }

            /// <summary>
            /// The getter casts through _getMemberTab to object[]. Array covariance lets a string[]
            /// or another reference-type array pass, while a value-type array would throw
            /// InvalidCastException. The setter passes the array on unchanged.
            /// </summary>
            public object[] HISListHistorique
            {
                get
                {
                    return _getMemberTab(this._ebicsHistoriquesInfo, this._typeEbicsHistoriquesInfo, "ListHistorique");
                }

                set
                {
                    _setMember(this._ebicsHistoriquesInfo, this._typeEbicsHistoriquesInfo, "ListHistorique", value);
                }
            }

            /// <summary>
            /// Every HI property reads the single entry held in _ebicsHistoriqueInfo, not the list
            /// in _ebicsHistoriquesInfo.
            /// </summary>
            public string HIEtatTransfert
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "EtatTransfert");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "EtatTransfert", value);
                }
            }

            public string HIFileName
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "FileName");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "FileName", value);
                }
            }

            public string HILibelleConnexion
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "LibelleConnexion");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "LibelleConnexion", value);
                }
            }

            public string HILibelleErreur
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "LibelleErreur");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "LibelleErreur", value);
                }
            }

            public string HINomBanque
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "NomBanque");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "NomBanque", value);
                }
            }

            public string HINomService
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "NomService");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "NomService", value);
                }
            }

            public string HINomSession
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "NomSession");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "NomSession", value);
                }
            }

            /// <summary>
            /// Unboxed to bool, so a null value throws NullReferenceException in the getter.
            /// </summary>
            public bool HITest
            {
                get
                {
                    return (bool)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "Test");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "Test", value);
                }
            }

            public string HIDateModification
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "DateModification");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "DateModification", value);
                }
            }

            public string HIOrderId
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "OrderId");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "OrderId", value);
                }
            }

            public string HIInstanceId
            {
                get
                {
                    return (string)_getMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "InstanceId");
                }

                set
                {
                    _setMember(this._ebicsHistoriqueInfo, this._typeEbicsHistoriqueInfo, "InstanceId", value);
                }
            }

            /// <summary>
            /// The DI properties act on _declarationInfo through _typeDeclarationInfo.
            /// _declarationInfo is created during the declaration connection, and
            /// _typeDeclarationInfo is resolved from its ProgID there.
            /// </summary>
            public string DIComments
            {
                get
                {
                    return (string)_getMember(this._declarationInfo, this._typeDeclarationInfo, "Comments");
                }
                set
                {
                    _setMember(this._declarationInfo, this._typeDeclarationInfo, "Comments", value);
                }
            }

            /// <summary>
            /// Typed object so that a period built by CreatePeriod can be stored without
            /// conversion.
            /// </summary>
            public object DIPeriod
            {
                get
                {
                    return _getMember(this._declarationInfo, this._typeDeclarationInfo, "Period");
                }
                set
                {
                    _setMember(this._declarationInfo, this._typeDeclarationInfo, "Period", value);
                }
            }

            public string DIDescription
            {
                get
                {
                    return (string)_getMember(this._declarationInfo, this._typeDeclarationInfo, "Description");
                }
                set
                {
                    _setMember(this._declarationInfo, this._typeDeclarationInfo, "Description", value);
                }
            }

            public object DIOpCoCode
            {
                get
                {
                    return _getMember(this._declarationInfo, this._typeDeclarationInfo, "OpCoCode");
                }
                set
                {
                    _setMember(this._declarationInfo, this._typeDeclarationInfo, "OpCoCode", value);
                }
            }

            public string DIOutputFileName
            {
                get
                {
                    return (string)_getMember(this._declarationInfo, this._typeDeclarationInfo, "OutputFileName");
                }
                set
                {
                    _setMember(this._declarationInfo, this._typeDeclarationInfo, "OutputFileName", value);
                }
            }

            /// <summary>
            /// The getter unboxes to bool, and a null value would throw NullReferenceException.
            /// </summary>
            public bool DITestFile
            {
                get
                {
                    return (bool)_getMember(this._declarationInfo, this._typeDeclarationInfo, "TestFile");
                }
                set
                {
                    _setMember(this._declarationInfo, this._typeDeclarationInfo, "TestFile", value);
                }
            }

            /// <summary>
            /// Filled by ConnectCOMObjectDeclaratif from its siret and company-name arguments. The
            /// shown code does not pass it on, so a caller supplies it to PostDeclaration or
            /// PostRibToIban.
            /// </summary>
            public object TaxDebtorInfo
            {
                get
                {
                    return _taxDebtorInfo;
                }
                set
                {
                    _taxDebtorInfo = value;
                }
            }

            #region GET/SET
            /// <summary>
            /// GetProperty matches a public property by its exact, case-sensitive name. With no
            /// match it returns null, and the next line throws NullReferenceException. The null
            /// index argument suits a non-indexed property.
            /// </summary>
            private object _getMember(object obj, Type typeObj, string memberName)
            {
                PropertyInfo o = typeObj.GetProperty(memberName);
                return o.GetValue(obj, null);
            }

            /// <summary>
            /// Same lookup as _getMember, but the result is cast to object[]. A null property value
            /// stays null, and a non-array value throws InvalidCastException.
            /// </summary>
            private object[] _getMemberTab(object obj, Type typeObj, string memberName)
            {
                PropertyInfo o = typeObj.GetProperty(memberName);
                return (object[])o.GetValue(obj, null);
            }

            /// <summary>
            /// PropertyInfo.SetValue throws ArgumentException when value cannot be assigned to the
            /// property type, so enum members must be passed as the boxed values from GetValueEnum,
            /// not as their names.
            /// </summary>
            private void _setMember(object obj, Type typeObj, string memberName, object value)
            {
                PropertyInfo o = typeObj.GetProperty(memberName);
                o.SetValue(obj, value, null);
            }
            #endregion
            #region Général
            /// <summary>
            /// Finds an enum by full name in the module that declares typeObject, then reads the
            /// named member as a static field. For example, GetValueEnumFacturage with the
            /// InvoiceStatusEnum name and a member name returns that member boxed. An unknown enum
            /// or member name gives null, and the callers pass that null on as an argument. A null
            /// typeObject throws NullReferenceException at the Module read.
            /// </summary>
            internal object GetValueEnum(Type typeObject, string enumName, string valEnum)
            {
                Module m = typeObject.Module;
                if (m != null)
                {
                    Type enumType = m.GetType(enumName);

                    if (enumType != null)
                    {
                        FieldInfo fi = enumType.GetField(valEnum);
                        if (fi != null)
                        {
                            return fi.GetValue(null);
                        }
                    }
                }

                return null;
            }
            #endregion
            #region Ebics
            /// <summary>
            /// Calls the adaptor's factory with no arguments and no catch. Reflection wraps an
            /// exception thrown by the target in TargetInvocationException. During
            /// ConnectCOMObjectEbics that exception is caught and the connection reports false.
            /// </summary>
            internal object CreateEbicsOrder()
            {
                MethodInfo m = this._typeEbicsAdaptor.GetMethod("CreateBankEbicsOrder");
                return m.Invoke(this._ebicsAdaptor, null);

            }

            internal object CreateEbicsOrderPaye()
            {
                MethodInfo m = this._typeEbicsAdaptor.GetMethod("CreateBankEbicsOrderPaie");
                return m.Invoke(this._ebicsAdaptor, null);
            }

            /// <summary>
            /// Returns a new history list object. A caller can assign it to EbicsHistoriquesInfo
            /// for the HISListHistorique property.
            /// </summary>
            internal object CreateHistoriquesInfo()
            {
                MethodInfo m = this._typeEbicsAdaptor.GetMethod("CreateHistoriquesInfo");
                return m.Invoke(this._ebicsAdaptor, null);
            }

            /// <summary>
            /// Returns a new bank definition object. A caller can assign it to EbicsDefineBank
            /// before using the BEI properties or WizardBank.
            /// </summary>
            internal object CreateBankEbicsInfo()
            {
                MethodInfo m = this._typeEbicsAdaptor.GetMethod("CreateBankEbicsInfo");
                return m.Invoke(this._ebicsAdaptor, null);
            }

            /// <summary>
            /// Searches the module of the order type, so only enums declared in the same module as
            /// BankEbicsOrder can be found.
            /// </summary>
            internal object GetValueEnumEbics(string enumName, string valEnum)
            {
                return GetValueEnum(this._typeEbicsOrder, enumName, valEnum);
            }
            #endregion
            #region Declaration
            #region Create
            /// <summary>
            /// The two dates are passed through as strings. Any format check happens inside the
            /// adaptor's CreatePeriod.
            /// </summary>
            internal object CreatePeriod(string dateDeb, string dateFin)
            {
                MethodInfo m = this._typeDeclarationAdaptor.GetMethod("CreatePeriod");
                object[] param = new object[2];
                param[0] = dateDeb;
                param[1] = dateFin;
                return m.Invoke(this._declarationAdaptor, param);
            }

            internal object CreateDeclarationInfo()
            {
                MethodInfo m = this._typeDeclarationAdaptor.GetMethod("CreateDeclarationInfo");
                return m.Invoke(this._declarationAdaptor, null);
            }

            /// <summary>
            /// The id and name are set by reflecting on the runtime type of the created object, not
            /// on _typeDeclarationTaxDebtorInfo. A null result from the factory throws
            /// NullReferenceException at GetType.
            /// </summary>
            internal object CreateTaxDebtorInfo(String id, String name)
            {
                MethodInfo m = this._typeDeclarationAdaptor.GetMethod("CreateTaxDebtorInfo");
                object tdInfo = m.Invoke(this._declarationAdaptor, null);

                _setMember(tdInfo, tdInfo.GetType(), "TaxDebtorId", id);
                _setMember(tdInfo, tdInfo.GetType(), "TaxDebtorName", name);

                return tdInfo;
            }

            internal object CreateDeclarationProductInfo()
            {
                MethodInfo m = this._typeDeclarationAdaptor.GetMethod("CreateDeclarationProductInfo");
                return m.Invoke(this._declarationAdaptor, null);
            }

            /// <summary>
            /// Searches the module of the Period type. PostDeclaration relies on this to turn its
            /// typeDecl string into a DeclarationTypeEnum value.
            /// </summary>
            internal object GetValueEnumDeclaration(string enumName, string valEnum)
            {
                return GetValueEnum(this._typeDeclarationPeriod, enumName, valEnum);
            }
            #endregion

            #region Post/Get
            /// <summary>
            /// Returns the string the adaptor gives back, or null on any failure, including a
            /// missing PostDeclarationV3 method.
            /// </summary>
            internal string PostDeclaration(string typeDecl, object declarationInfo, object taxDebtorInfo, string strDecl)
            {
                string numSBM = null;
                // Post the declaration
                try
                {
                    // An unknown typeDecl gives a null enum value here. That null is still passed
                    // to the adaptor as the first argument.
                    object declarationTypeEnum = GetValueEnumDeclaration("Eai.Services.Declarations.Protocol.DeclarationTypeEnum", typeDecl);
                    MethodInfo m = null;
                    // Only "EdiDads" and "EdiAttestationEmployeur" use PostDeclarationV3, and
                    // every other type string uses PostDeclaration. Both receive the same four
                    // arguments in the same order.
                    if (typeDecl == "EdiDads" || typeDecl == "EdiAttestationEmployeur") // Pour le DADS on utilise la PostDeclarationV3
                    {
                        m = this._typeDeclarationAdaptor.GetMethod("PostDeclarationV3");
                        if (m == null)
                            return null;
                    }
                    else
                        m = this._typeDeclarationAdaptor.GetMethod("PostDeclaration");
                    object[] param = new object[4];
                    param[0] = declarationTypeEnum;
                    param[1] = declarationInfo;
                    param[2] = taxDebtorInfo;
                    param[3] = strDecl;
                    // A non-string return makes this cast throw InvalidCastException. The catch
                    // below absorbs it, so the method then returns null.
                    numSBM = (string)m.Invoke(this._declarationAdaptor, param);
                }
                catch (Exception)
                {

                }                
                // Stays null when anything in the try threw, because numSBM is assigned only by
                // the final statement of the try.
                return numSBM;
            }

            /// <summary>
            /// Whatever object the adaptor returns is turned into text with ToString. A null result
            /// throws inside the try and ends as a null return.
            /// </summary>
            internal string GetDeclarationStatus(string sbmid)
            { 
                try
                {
                    MethodInfo m = this._typeDeclarationAdaptor.GetMethod("GetDeclarationStatus");
                    object[] param = new object[1];
                    param[0] = sbmid;
                    object ret = m.Invoke(this._declarationAdaptor, param);
                    return ret.ToString();
                }
                catch (Exception)
                {
                }

                return null;
            }

            /// <summary>
            /// Posts an account-number conversion through the declaration adaptor. It goes through
            /// Invoke with four arguments: the declaration info, the tax debtor, the payload string
            /// and the current error code. An exception from the call is swallowed and reported as
            /// the program's error code for a failed conversion.
            /// </summary>
            internal void PostRibToIban(object declarationInfo, object taxDebtorInfo, string strDecl, ref int errorCode)
            {
                try
                {
                    MethodInfo m = this._typeDeclarationAdaptor.GetMethod("PostRibToIban");
                    object[] param = new object[4];
                    param[0] = declarationInfo;
                    param[1] = taxDebtorInfo;
                    param[2] = strDecl;
                    param[3] = errorCode;
                    m.Invoke(this._declarationAdaptor, param);
                    // Invoke writes by-reference results back into the argument array. Reading
                    // slot 3 therefore picks up the code the adaptor set, or the passed-in code if
                    // the adaptor left it as it was.
                    errorCode = (int)param[3];
                }
                catch (Exception)
                {
                    // RibToIbanErrorCodeEnum.ErrorProcessRibToIban, as the program gives it.
                    errorCode = 3;
                }
            }

            /// <summary>
            /// Reads the result of a conversion posted earlier. The error code travels in slot 1 of
            /// the argument array, and Invoke writes by-reference results back into that array. The
            /// value is then copied into the caller's ref parameter. If the call throws, errorCode
            /// is the program's error code for a failed conversion.
            /// </summary>
            internal void GetResultRibToIban(string strDecl, ref int errorCode)
            {
                try
                {
                    MethodInfo m = this._typeDeclarationAdaptor.GetMethod("GetResultRibToIban");
                    object[] param = new object[2];
                    param[0] = strDecl;
                    param[1] = errorCode;
                    m.Invoke(this._declarationAdaptor, param);
                    errorCode = (int)param[1];
                }
                catch (Exception)
                {
                    // RibToIbanErrorCodeEnum.ErrorProcessRibToIban, as the program gives it.
                    errorCode = 3;
                }
            }
            #endregion
            #endregion
            #region Facturage
            #region Create
            /// <summary>
            /// Searches the module of the invoice info type for the InvoiceStatusEnum and
            /// InvoiceTypeCodeEnum names that the invoice calls below pass.
            /// </summary>
            internal object GetValueEnumFacturage(string enumName, string valEnum)
            {
                return GetValueEnum(this._typeFacturageInfo, enumName, valEnum);
            }

            /// <summary>
            /// The adaptor method is named "CreateInvoiceInfo". The FactInfo properties act on its
            /// result once it is stored in _facturageInfo.
            /// </summary>
            internal object CreateFacturageInfo()
            {
                MethodInfo m = this._typeFacturageAdaptor.GetMethod("CreateInvoiceInfo");
                return m.Invoke(this._facturageAdaptor, null);
            }
            #endregion
            #region Get/Set

            #region Fonctions QueryStarted
            /// <summary>
            /// The last argument slot carries the invocation string back from the adaptor by
            /// reference. Every Started method here copies that slot into its out parameter once
            /// the call returns.
            /// </summary>
            public object GetAllInvoiceInStarted(string login, object info, string etat, out string invocation)
            {
                // ret starts as an empty string, not null, so a failed call returns "". The other
                // Started methods return null on failure.
                object ret = "";
                invocation = "";
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetAllInvoiceInStarted");
                    object[] param = new object[4];
                    param[0] = login;
                    param[1] = info;
                    // The etat text is turned into an InvoiceStatusEnum value. An unknown name
                    // becomes null before the call.
                    param[2] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", etat);
                    param[3] = invocation;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    // Skipped when the call throws, so invocation then keeps the empty string set
                    // above.
                    invocation = (string)param[3];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Seven arguments in the adaptor's order: login, company, identifier, status enum,
            /// comment, the needAvoir flag, and the invocation slot read back afterward.
            /// </summary>
            public object SetInvoiceStateStarted(string login, string societe, string identifiant, string etat, string commentReport, bool needAvoir, out string invocation)
            {
                object ret = null;
                invocation = "";
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("SetInvoiceStateStarted");
                    object[] param = new object[7];
                    param[0] = login;
                    param[1] = societe;
                    param[2] = identifiant;
                    param[3] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", etat);
                    param[4] = commentReport;
                    param[5] = needAvoir;
                    param[6] = invocation;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    invocation = (string)param[6];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Same call pattern without any enum conversion. The invocation string comes back
            /// through slot 3.
            /// </summary>
            public object GetInvoiceStateByIdStarted(string login, string societe, string identifiant, out string invocation)
            {
                object ret = null;
                invocation = "";
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceStateByIdStarted");
                    object[] param = new object[4];
                    param[0] = login;
                    param[1] = societe;
                    param[2] = identifiant;
                    param[3] = invocation;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    invocation = (string)param[3];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// The type text is turned into an InvoiceTypeCodeEnum value. The invoice number and
            /// siret go through as given.
            /// </summary>
            public object GetInvoiceStateByInvoiceNumberStarted(string login, string siret, string numerofacture, string type, out string invocation)
            {
                object ret = null;
                invocation = "";
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceStateByInvoiceNumberStarted");
                    object[] param = new object[5];
                    param[0] = login;
                    param[1] = siret;
                    param[2] = numerofacture;
                    param[3] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceTypeCodeEnum", type);
                    param[4] = invocation;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    invocation = (string)param[4];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Both type and etat go through enum lookups, so either unknown name becomes a null
            /// argument.
            /// </summary>
            public object SetInvoiceInStateStarted(string login, string siret, string numerofacture, string type, string etat, string commentReport, bool needAvoir, out string invocation)
            {
                object ret = null;
                invocation = "";
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("SetInvoiceInStateStarted");
                    object[] param = new object[8];
                    param[0] = login;
                    param[1] = siret;
                    param[2] = numerofacture;
                    param[3] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceTypeCodeEnum", type);
                    param[4] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", etat);
                    param[5] = commentReport;
                    param[6] = needAvoir;
                    param[7] = invocation;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    invocation = (string)param[7];
                }
                catch (Exception)
                {
                }


                return ret;
            }
            #endregion

            #region Fonctions QueryEnd

            /// <summary>
            /// Ended counterpart of GetAllInvoiceInStarted. Three values come back by reference:
            /// the ended flag in slot 4, and the identifier and invoice texts in slots 5 and 6.
            /// </summary>
            public object GetAllInvoiceInEnded(string session, string login, object info, string etat, out bool ended, out string identifiants, out string factures)
            {
                // Starts as an empty string, so a failed call returns "", as in
                // GetAllInvoiceInStarted.
                object ret = "";
                factures = "";
                identifiants = "";
                ended = false;
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetAllInvoiceInEnded");
                    object[] param = new object[7];
                    param[0] = session;
                    param[1] = login;
                    param[2] = info;
                    param[3] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", etat);
                    param[4] = ended;
                    param[5] = identifiants;
                    param[6] = factures;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    ended = (bool)param[4];
                    identifiants = (string)param[5];
                    factures = (string)param[6];
                }
                catch (Exception)
                {
                    // Among the Ended methods, only this catch sets ended to true. A failure
                    // therefore reports the query as finished, with identifiants and factures left
                    // empty.
                    ended = true;
                }

                return ret;
            }

            /// <summary>
            /// The ended flag comes back through slot 5. If the call throws, it stays false.
            /// </summary>
            public object SetInvoiceStateEnded(string invocation, string login, string societe, string identifiant, string etat, out bool ended)
            {
                object ret = null;
                ended = false;

                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("SetInvoiceStateEnded");
                    object[] param = new object[6];
                    param[0] = invocation;
                    param[1] = login;
                    param[2] = societe;
                    param[3] = identifiant;
                    param[4] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", etat);
                    param[5] = ended;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    ended = (bool)param[5];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Slot 5 is filled from the current status through the enum lookup, and the adaptor's
            /// value comes back there. If the adaptor leaves slot 5 null, ToString throws. ended
            /// has already been copied by then, while status, commentReport and creditNoteRequest
            /// keep their defaults.
            /// </summary>
            public object GetInvoiceStateByIdEnded(string invocation, string login, string societe, string identifiant, out bool ended, out string status, out string commentReport, out bool creditNoteRequest)
            {
                ended = false;
                status = "";
                commentReport = "";
                creditNoteRequest = false;
                object ret = null;

                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceStateByIdEnded");
                    object[] param = new object[8];
                    param[0] = invocation;
                    param[1] = login;
                    param[2] = societe;
                    param[3] = identifiant;
                    param[4] = ended;
                    param[5] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", status);
                    param[6] = commentReport;
                    param[7] = creditNoteRequest;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    ended = (bool)param[4];
                    // ToString turns the returned status value into text, so callers get a name
                    // rather than the enum value itself.
                    status = param[5].ToString();
                    commentReport = (string)param[6];
                    creditNoteRequest = (bool)param[7];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Same as GetInvoiceStateByIdEnded, with siret, invoice number and type code in place
            /// of company and identifier. This shifts the by-reference slots to 5 through 8.
            /// </summary>
            public object GetInvoiceStateByInvoiceNumberEnded(string invocation, string login, string siret, string numerofacture, string type, out bool ended, out string status, out string commentReport, out bool creditNoteRequest)
            {
                ended = false;
                status = "";
                object ret = null;
                commentReport = "";
                creditNoteRequest = false;

                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceStateByInvoiceNumberEnded");
                    object[] param = new object[9];
                    param[0] = invocation;
                    param[1] = login;
                    param[2] = siret;
                    param[3] = numerofacture;
                    param[4] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceTypeCodeEnum", type);
                    param[5] = ended;
                    param[6] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", status);
                    param[7] = commentReport;
                    param[8] = creditNoteRequest;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    ended = (bool)param[5];
                    status = param[6].ToString();
                    commentReport = (string)param[7];
                    creditNoteRequest = (bool)param[8];

                }
                catch (Exception)
                {
                }


                return ret;
            }

            /// <summary>
            /// The type and status go through enum lookups, and the ended flag comes back through
            /// slot 6.
            /// </summary>
            public object SetInvoiceInStateEnded(string invocation, string login, string siret, string numerofacture, string type, string etat, out bool ended)
            {
                object ret = null;
                ended = false;

                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("SetInvoiceInStateEnded");
                    object[] param = new object[7];
                    param[0] = invocation;
                    param[1] = login;
                    param[2] = siret;
                    param[3] = numerofacture;
                    param[4] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceTypeCodeEnum", type);
                    param[5] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceStatusEnum", etat);
                    param[6] = ended;

                    ret = m.Invoke(this._facturageAdaptor, param);
                    ended = (bool)param[6];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            #endregion

            /// <summary>
            /// retError travels by reference in slot 3. If the call throws, the method returns ""
            /// and retError keeps the caller's value.
            /// </summary>
            public string PostInvoice(string login, string idSociete, object info, ref string retError)
            {
                string ret = "";
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("PostInvoice");
                    object[] param = new object[4];
                    param[0] = login;
                    param[1] = idSociete;
                    param[2] = info;
                    param[3] = retError;

                    ret = (string)m.Invoke(this._facturageAdaptor, param);
                    retError = (string)param[3];
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Passes the invoice info object, usually the one from FacturageInfo, and returns the
            /// adaptor's result. Any failure gives null.
            /// </summary>
            public object GetInvoiceStatus(object info)
            {
                object ret = null;
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceStatus");
                    object[] param = new object[1];
                    param[0] = info;

                    ret = m.Invoke(this._facturageAdaptor, param);
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// Looks a document up by login, company and identifier. Any failure returns null.
            /// </summary>
            public object GetInvoiceDocument(string login, string societe, string identifiant)
            {
                object ret = null;
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceDocument");
                    object[] param = new object[3];
                    param[0] = login;
                    param[1] = societe;
                    param[2] = identifiant;

                    ret = m.Invoke(this._facturageAdaptor, param);
                }
                catch (Exception)
                {
                }

                return ret;
            }

            /// <summary>
            /// The type text is turned into an InvoiceTypeCodeEnum value before the document
            /// lookup. An unknown name is passed on as null.
            /// </summary>
            public object GetInvoiceInDocument(string login, string siret, string numerofacture, string type)
            {
                object ret = null;
                try
                {
                    MethodInfo m = this._typeFacturageAdaptor.GetMethod("GetInvoiceInDocument");
                    object[] param = new object[4];
                    param[0] = login;
                    param[1] = siret;
                    param[2] = numerofacture;
                    param[3] = GetValueEnumFacturage("Eai.Services.Facturage.Protocol.InvoiceTypeCodeEnum", type);
                    ret = m.Invoke(this._facturageAdaptor, param);
                }
                catch (Exception)
                {
                }

                return ret;
            }
            #endregion
            #endregion
            #region Archives
            #region Create
            /// <summary>
            /// Uses the archive adaptor's own "CreatePeriod", not the declaration adaptor's, so it
            /// needs ConnectCOMObjectArchive rather than the declaration connection.
            /// </summary>
            internal object CreatePeriodArchive(string dateDeb, string dateFin)
            {
                MethodInfo m = this._typeArchiveAdaptor.GetMethod("CreatePeriod");
                object[] param = new object[2];
                param[0] = dateDeb;
                param[1] = dateFin;
                return m.Invoke(this._archiveAdaptor, param);
            }

            internal object CreateArchiveInfo()
            {
                MethodInfo m = this._typeArchiveAdaptor.GetMethod("CreateArchiveInfo");
                return m.Invoke(this._archiveAdaptor, null);
            }

            /// <summary>
            /// Same steps as CreateTaxDebtorInfo, on the archive adaptor's factory.
            /// </summary>
            internal object CreateTaxDebtorInfoArchive(String id, String name)
            {
                MethodInfo m = this._typeArchiveAdaptor.GetMethod("CreateTaxDebtorInfo");
                object tdInfo = m.Invoke(this._archiveAdaptor, null);

                _setMember(tdInfo, tdInfo.GetType(), "TaxDebtorId", id);
                _setMember(tdInfo, tdInfo.GetType(), "TaxDebtorName", name);

                return tdInfo;
            }
            #endregion
            #region Post/Get
            /// <summary>
            /// Posts the current archive info with an empty string as the first argument. Failures
            /// are swallowed, and nothing reports whether the post succeeded.
            /// </summary>
            internal void PostArchive()
            {
                try
                {
            
                    MethodInfo m = this._typeArchiveAdaptor.GetMethod("PostArchive");
                    object[] param = new object[2];
                    param[0] = "";
                    param[1] = this.ArchiveInfo;
                    // The array already refers to the same ArchiveInfo object, so setting its
                    // TaxDebtorInfo after building the array still reaches the adaptor. This
                    // assignment happens inside the try, so a missing archive info ends the method
                    // silently.
                    this.AITaxDebtorInfo = this.TaxDebtorInfoArchive;
                    m.Invoke(this._archiveAdaptor, param);

                }
                catch (Exception)
                {

                }    
                            
            }

            #endregion
            #endregion

            /// <summary>
            /// Returns true only when the manager, the declaration adaptor, the application info
            /// and the product info are all present. Some fields may already be filled when it
            /// returns false.
            /// </summary>
            public bool ConnectCOMObjectDeclaratif(String siretDeclarant, String raisonSocialeDeclarant)
            {
                bool ret = true;
                try
                {
                    // A ProgID that cannot be resolved leaves a null Type. For the manager type,
                    // Activator.CreateInstance then throws, and the bare catch turns that into
                    // false.
                    this._typeDeclarationInfo = ProgIdTypes.GetTypeFromProgID(KeyDeclarationInfo);
                    this._typeShellAdaptorManager = ProgIdTypes.GetTypeFromProgID(KeyShellAdaptorManager);
                    this._typeDeclarationProductInfo = ProgIdTypes.GetTypeFromProgID(KeyDeclarationProductInfo);
                    this._typeDeclarationTaxDebtorInfo = ProgIdTypes.GetTypeFromProgID(KeyDeclarationTaxDebtorInfo);
                    this._typeShellApplicationInfo = ProgIdTypes.GetTypeFromProgID(KeyShellApplicationInfo);
                    this._typeShellPortalInfo = ProgIdTypes.GetTypeFromProgID(KeyShellPortalInfo);
                    this._typeDeclarationPeriod = ProgIdTypes.GetTypeFromProgID(KeyDeclarationPeriod);

                    this._shellAdaptorManager = Activator.CreateInstance(this._typeShellAdaptorManager);
                    if (null != this._shellAdaptorManager)
                    {
                        PropertyInfo p;

                        // "launchArgs" is set on the manager before its Adaptors collection is
                        // read.
                        MethodInfo mSetOption = this._typeShellAdaptorManager.GetMethod("SetOption");
                        object[] paramSetOption = new object[2];
                        paramSetOption[0] = "launchArgs";
                        paramSetOption[1] = "EdiVat";
                        mSetOption.Invoke(this._shellAdaptorManager, paramSetOption);

                        p = this._typeShellAdaptorManager.GetProperty("Adaptors");

                        // The collection is copied to an array and scanned for the first adaptor
                        // whose ToString equals the declaration adaptor's full type name. The
                        // break keeps the first match.
                        ICollection collAdaptors = (ICollection)p.GetValue(this._shellAdaptorManager, null);

                        object[] o = new object[collAdaptors.Count];
                        collAdaptors.CopyTo(o, 0);

                        foreach (object obj in o)
                        {
                            if (obj.ToString().CompareTo("Eai.Services.Declarations.Adaptor.DeclarationAdaptor") == 0)
                            {
                                _declarationAdaptor = obj;
                                break;
                            }
                        }

                        if (null != this._declarationAdaptor)
                        {
                            this._typeDeclarationAdaptor = this._declarationAdaptor.GetType();
                            // Created right after the adaptor is found, so the DI properties work
                            // even if the application-info read below fails.
                            this._declarationInfo = CreateDeclarationInfo();

                            p = this._typeShellAdaptorManager.GetProperty("ApplicationInfo");
                            this._applicationInfo = p.GetValue(this._shellAdaptorManager, null);
                            // A null ApplicationInfo makes the result false but does not stop the
                            // steps below, so the product info and the tax debtor are still
                            // created.
                            if (null != this._applicationInfo)
                            {
                                p = this._typeShellAdaptorManager.GetProperty("PortalInfo");
                                this._portalInfo = p.GetValue(this._shellAdaptorManager, null);
                            }
                            else
                                ret = false;

                            this._declarationProductInfo = Activator.CreateInstance(this._typeDeclarationProductInfo);
                            if (null != this._declarationProductInfo)
                            {
                                // The tax debtor is built only when the product info exists. Its
                                // id and name come from the two arguments.
                                this.TaxDebtorInfo = CreateTaxDebtorInfo(siretDeclarant, raisonSocialeDeclarant);
                            }
                            else
                                ret = false;

                        }
                        else
                            ret = false;

                    }
                    else
                        ret = false;
                }
                catch
                {
                    ret = false;
                }

                return ret;
            }

            /// <summary>
            /// Follows the same steps as the declaration connection, with the "VatArchive" launch
            /// option and the archive adaptor name. It has no product-info step.
            /// </summary>
            public bool ConnectCOMObjectArchive(String siretDeclarant, String raisonSocialeDeclarant)
            {
                bool ret = true;
                try
                {
                    this._typeArchiveInfo = ProgIdTypes.GetTypeFromProgID(KeyArchiveInfo);
                    this._typeShellAdaptorManager = ProgIdTypes.GetTypeFromProgID(KeyShellAdaptorManager);
                    this._typeArchiveTaxDebtorInfo = ProgIdTypes.GetTypeFromProgID(KeyArchiveTaxDebtorInfo);
                    this._typeShellApplicationInfo = ProgIdTypes.GetTypeFromProgID(KeyShellApplicationInfo);
                    this._typeShellPortalInfo = ProgIdTypes.GetTypeFromProgID(KeyShellPortalInfo);
                    this._typeArchivePeriod = ProgIdTypes.GetTypeFromProgID(KeyArchivePeriod);

                    this._shellAdaptorManager = Activator.CreateInstance(this._typeShellAdaptorManager);
                    if (null != this._shellAdaptorManager)
                    {
                        PropertyInfo p;

                        MethodInfo mSetOption = this._typeShellAdaptorManager.GetMethod("SetOption");
                        object[] paramSetOption = new object[2];
                        paramSetOption[0] = "launchArgs";
                        paramSetOption[1] = "VatArchive";
                        mSetOption.Invoke(this._shellAdaptorManager, paramSetOption);

                        p = this._typeShellAdaptorManager.GetProperty("Adaptors");

                        ICollection collAdaptors = (ICollection)p.GetValue(this._shellAdaptorManager, null);

                        object[] o = new object[collAdaptors.Count];
                        collAdaptors.CopyTo(o, 0);

                        foreach (object obj in o)
                        {
                            if (obj.ToString().CompareTo("Eai.Services.Archives.Adaptor.ArchiveAdaptor") == 0)
                            {
                                _archiveAdaptor = obj;
                                break;
                            }
                        }

                        if (null != this._archiveAdaptor)
                        {
                            this._typeArchiveAdaptor = this._archiveAdaptor.GetType();
                            this._archiveInfo = CreateArchiveInfo();

                            p = this._typeShellAdaptorManager.GetProperty("ApplicationInfo");
                            this._applicationInfo = p.GetValue(this._shellAdaptorManager, null);
                            if (null != this._applicationInfo)
                            {
                                p = this._typeShellAdaptorManager.GetProperty("PortalInfo");
                                this._portalInfo = p.GetValue(this._shellAdaptorManager, null);
                            }
                            else
                                ret = false;

                            // Runs even when ApplicationInfo was null, so the archive tax debtor
                            // is set whenever the adaptor was found and nothing before this threw.
                            this.TaxDebtorInfoArchive = CreateTaxDebtorInfoArchive(siretDeclarant, raisonSocialeDeclarant);

                        }
                        else
                            ret = false;

                    }
                    else
                        ret = false;
                }
                catch
                {
                    ret = false;
                }

                return ret;
            }

            /// <summary>
            /// Starts the external client application and blocks the calling thread until no
            /// process named "WelviRix" is left. The manager instance it uses is the one created in
            /// ConnectCOMObjectEbics, so that method must have succeeded before this one is called.
            /// </summary>
            internal void LanceWelviRix()
            {
                MethodInfo m = this._typeShellAdaptorManager.GetMethod("LaunchEaiApplication");
                object[] param = new object[0];
                m.Invoke(this._ebicsAdaptorManager, param);
                Process[] process = System.Diagnostics.Process.GetProcessesByName("WelviRix");

                // The loop sleeps before each check, so it always waits at least 500 ms. If the
                // process exits after 1.2 s, the checks at 0.5 s and 1.0 s still find it, and the
                // one at 1.5 s ends the wait. Nothing here limits how long the wait lasts.
                do
                {
                    System.Threading.Thread.Sleep(500);
                    process = System.Diagnostics.Process.GetProcessesByName("WelviRix");
                }
                while (process.Length > 0);
            }

            /// <summary>
            /// Passes the current _ebicsDefineBank to the adaptor's WizardBank and returns its
            /// result. Any failure returns null.
            /// </summary>
            internal object WizardBank()
            {
                try
                {
                    MethodInfo m = this._typeEbicsAdaptor.GetMethod("WizardBank");
                    object[] param = new object[1];
                    param[0] = this._ebicsDefineBank;
                    return m.Invoke(this._ebicsAdaptor, param);
                }
                catch
                { }
                return null;
            }

            /// <summary>
            /// The order object comes from the caller, for example EbicsOrder after the EO
            /// properties are filled. Any failure returns null.
            /// </summary>
            internal object ExecuteTransfert(object ebicsOrder)
            {
                try
                {
                    MethodInfo m = this._typeEbicsAdaptor.GetMethod("ExecuteTransfert");
                    object[] param = new object[1];
                    param[0] = ebicsOrder;
                    return m.Invoke(this._ebicsAdaptor, param);
                }
                catch
                { }
                return null;
            }

            /// <summary>
            /// Same as ExecuteTransfert, through the pay-order method, so a caller would normally
            /// pass EbicsOrderPaye.
            /// </summary>
            internal object ExecuteTransfertPaie(object ebicsOrder)
            {
                try
                {
                    MethodInfo m = this._typeEbicsAdaptor.GetMethod("ExecuteTransfertPaie");
                    object[] param = new object[1];
                    param[0] = ebicsOrder;
                    return m.Invoke(this._ebicsAdaptor, param);
                }
                catch
                { }
                return null;
            }

            internal object GetBanques()
            {
                try
                {
                    object[] param = new object[0];
                    MethodInfo m = this._typeEbicsAdaptor.GetMethod("GetBanques");
                    return m.Invoke(this._ebicsAdaptor, param);
                }
                catch (Exception)
                {
                }

                return null;
            }

            /// <summary>
            /// The guid is sent as text. A null guid throws NullReferenceException at ToString,
            /// which the catch turns into a null return.
            /// </summary>
            internal object GetHistoriquesInfo(object guid)
            {
                try
                {
                    MethodInfo m = this._typeEbicsAdaptor.GetMethod("GetHistoriquesInfo");
                    object[] param = new object[1];
                    param[0] = guid.ToString();
                    return m.Invoke(this._ebicsAdaptor, param);
                }
                catch (Exception)
                {
                }

                return null;
            }

            /// <summary>
            /// Takes no tax debtor and uses the same "EdiVat" launch option as the declaration
            /// connection. It returns false when the invoice adaptor or the application info is
            /// missing.
            /// </summary>
            public bool ConnectCOMObjectFacturage()
            {
                bool ret = true;
                try
                {
                    this._typeFacturageInfo = ProgIdTypes.GetTypeFromProgID(KeyFacturageInfo);
                    this._typeShellAdaptorManager = ProgIdTypes.GetTypeFromProgID(KeyShellAdaptorManager);
                    this._typeShellApplicationInfo = ProgIdTypes.GetTypeFromProgID(KeyShellApplicationInfo);
                    this._typeShellPortalInfo = ProgIdTypes.GetTypeFromProgID(KeyShellPortalInfo);

                    this._shellAdaptorManager = Activator.CreateInstance(this._typeShellAdaptorManager);
                    if (null != this._shellAdaptorManager)
                    {
                        PropertyInfo p;

                        MethodInfo mSetOption = this._typeShellAdaptorManager.GetMethod("SetOption");
                        object[] paramSetOption = new object[2];
                        paramSetOption[0] = "launchArgs";
                        paramSetOption[1] = "EdiVat";
                        mSetOption.Invoke(this._shellAdaptorManager, paramSetOption);

                        p = this._typeShellAdaptorManager.GetProperty("Adaptors");

                        ICollection collAdaptors = (ICollection)p.GetValue(this._shellAdaptorManager, null);

                        object[] o = new object[collAdaptors.Count];
                        collAdaptors.CopyTo(o, 0);

                        foreach (object obj in o)
                        {
                            if (obj.ToString().CompareTo("Eai.Services.Facturage.Adaptor.InvoiceAdaptor") == 0)
                            {
                                _facturageAdaptor = obj;
                                break;
                            }
                        }

                        if (null != this._facturageAdaptor)
                        {
                            this._typeFacturageAdaptor = this._facturageAdaptor.GetType();
                            // The invoice info is created before the application info is read, so
                            // the Fact properties work even when the method ends up returning
                            // false.
                            this._facturageInfo = CreateFacturageInfo();

                            p = this._typeShellAdaptorManager.GetProperty("ApplicationInfo");
                            this._applicationInfo = p.GetValue(this._shellAdaptorManager, null);
                            if (null != this._applicationInfo)
                            {
                                p = this._typeShellAdaptorManager.GetProperty("PortalInfo");
                                this._portalInfo = p.GetValue(this._shellAdaptorManager, null);
                            }
                            else
                                ret = false;

                        }
                        else
                            ret = false;

                    }
                    else
                        ret = false;
                }
                catch
                {
                    ret = false;
                }

                return ret;
            }

            /// <summary>
            /// Connects to the bank transfer service with the "VATBankEbics" launch option. This
            /// connection keeps its manager in _ebicsAdaptorManager, separate from
            /// _shellAdaptorManager, and LanceWelviRix depends on that field. It creates the order
            /// and the pay order up front. The bank definition and history objects must be obtained
            /// later through their own calls.
            /// </summary>
            public bool ConnectCOMObjectEbics()
            {
                bool ret = true;
                try
                {
                    this._typeEbicsOrder = ProgIdTypes.GetTypeFromProgID(KeyEbicsOrder);
                    this._typeEbicsOrderPaye = ProgIdTypes.GetTypeFromProgID(KeyEbicsOrderPaie);
                    this._typeEbicsDefineBank = ProgIdTypes.GetTypeFromProgID(KeyEbicsDefineBank);
                    this._typeEbicsHistoriquesInfo = ProgIdTypes.GetTypeFromProgID(KeyEbicsHistoriquesInfo);
                    this._typeEbicsHistoriqueInfo = ProgIdTypes.GetTypeFromProgID(KeyEbicsHistoriqueInfo);
                    this._typeShellAdaptorManager = ProgIdTypes.GetTypeFromProgID(KeyShellAdaptorManager);
                    this._typeShellApplicationInfo = ProgIdTypes.GetTypeFromProgID(KeyShellApplicationInfo);
                    this._typeShellPortalInfo = ProgIdTypes.GetTypeFromProgID(KeyShellPortalInfo);

                    // This manager instance is the one whose LaunchEaiApplication is invoked
                    // later. The shared _shellAdaptorManager is left untouched.
                    this._ebicsAdaptorManager = Activator.CreateInstance(this._typeShellAdaptorManager);
                    if (null != this._ebicsAdaptorManager)
                    {
                        PropertyInfo p;

                        MethodInfo mSetOption = this._typeShellAdaptorManager.GetMethod("SetOption");
                        object[] paramSetOption = new object[2];
                        paramSetOption[0] = "launchArgs";
                        paramSetOption[1] = "VATBankEbics";
                        mSetOption.Invoke(this._ebicsAdaptorManager, paramSetOption);

                        p = this._typeShellAdaptorManager.GetProperty("Adaptors");

                        ICollection collAdaptors = (ICollection)p.GetValue(this._ebicsAdaptorManager, null);

                        object[] o = new object[collAdaptors.Count];
                        collAdaptors.CopyTo(o, 0);

                        foreach (object obj in o)
                        {
                            if (obj.ToString().CompareTo("Eai.Services.BankEbics.Adaptor.EbicsAdaptor") == 0)
                            {
                                _ebicsAdaptor = obj;
                                break;
                            }
                        }

                        if (null != this._ebicsAdaptor)
                        {
                            this._typeEbicsAdaptor = this._ebicsAdaptor.GetType();
                            // Both orders are created before the application info is read. If
                            // either factory throws, the catch makes the method return false.
                            this._ebicsOrder = CreateEbicsOrder();
                            this._ebicsOrderPaye = CreateEbicsOrderPaye();

                            p = this._typeShellAdaptorManager.GetProperty("ApplicationInfo");
                            // This connection uses its own manager, yet it still replaces the
                            // shared _applicationInfo and _portalInfo that the AI and PI
                            // properties read.
                            this._applicationInfo = p.GetValue(this._ebicsAdaptorManager, null);
                            if (null != this._applicationInfo)
                            {
                                p = this._typeShellAdaptorManager.GetProperty("PortalInfo");
                                this._portalInfo = p.GetValue(this._ebicsAdaptorManager, null);
                            }
                            else
                                ret = false;

                        }
                        else
                            ret = false;

                    }
                    else
                        ret = false;
                }
                catch
                {
                    ret = false;
                }
                return ret;
            }
        }
    }
}
