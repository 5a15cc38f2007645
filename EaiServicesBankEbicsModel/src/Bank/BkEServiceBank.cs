/*
 * Declares the contract for a bank service that is configured in one call through
 * UpdateServiceBank and shares the transaction, binding, scripting and instance-id interfaces of
 * the other bank entities. Its session links, H003 option parameters, signatories and signature
 * rules are getter-only VallaraList properties hidden from property browsing, with lookup methods
 * that find entries by Guid. Signature rules are added, changed and removed through AddSignataire,
 * CreateLinkToSignataire, ModifyRegle and DeleteRegle, which return the affected rule or a bool.
 */
using System;
using System.ComponentModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Eai.Services.BankEbics.Model.Main;

using BaseStrings = Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings;

namespace Eai.Services.BankEbics.Model.Bank
{
    public interface BkEServiceBank : IBkEEbicsTransactable, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, IVallaraInstanceIdHolder
    {
        #region CONSTRUCTOR
        /// <summary>
        /// Every argument is positional, with five strings and five booleans, so swapped arguments
        /// of the same type still compile; returning the service lets the call be chained.
        /// </summary>
        BkEServiceBank
        UpdateServiceBank
        ( string nom
        , string typeFichier
        , string CheminFichier
        , string typeEbics
        , bool test
        , BkETypeSens mode
        , string mdpCode
        , bool print
        , BkETypeFichier tf
        , bool crlf
        , bool paramH003
        , bool AjoutCRLF
        );
        #endregion CONSTRUCTOR
        #region ACCESSEURS
        string NomService
        {
            get;
            set;
        }
        string CheminFichier
        {
            get;
            set;
        }
        BkETypeSens  Mode
        {
            get;
            set;
        }
        string TypeService
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable, so a service may carry no file-type id, and readers must handle null before
        /// using it as a key.
        /// </summary>
        System.Guid? InstanceIdTypeFichier
        {
            get;
            set;
        }
        BkESessionService GetFromSessionService(System.Guid instanceService);
        /// <summary>
        /// Takes a nullable id, unlike GetFromSessionService, so callers may pass null here.
        /// </summary>
        BkEParamOptionH003 GetFromParamOptionH003(System.Guid? instanceIdExternService);

        BkEBankState BankState
        {
            get;
        }

        /// <summary>
        /// Getter-only, so the list reference cannot be replaced through this interface.
        /// </summary>
        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkESessionService> SessionService
        {
             get;
        }
        
        [Browsable(false)]
        BkETypeFichier TypeFichier
        {
            get;
            set;
        }
        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkEParamOptionH003> ParamOptionH003
        {
            get;
        }
        System.Guid IdentifiantBanque
        {
            get;
            set;
        }
        string TypeEbics
        {
            get;
            set;
        }
        bool Test
        {
            get;
            set;
        }
        string NomMdp
        {
            get;
            set;
        }
        bool PrintAfterTransmis
        {
            get;
            set;
        }

        [Browsable(false)]
        BkEBankEbics BankEbics
        {
            get;
            set;
        }

        string BankName
        {
            get;
        }

        bool IsSupCRLF
        {
            get;
            set;
        }

        bool ParamOptionH003Enable
        {
            get;
            set;
        }


        bool IsEmptyFile
        {
            get;
        }

        bool IsFileExist
        {
            get;
        }

        int NbSignaturesReel
        {
            get;
        }

        bool AddCrLF
        {
            get;
            set; 
        }

        bool AddCrLfCFonb
        {
            get;
            set;
        }

        System.Guid ClefPrimaire
        {
            get;
        }

        #endregion ACCESSEURS
        #region METHODS
        /// <summary>
        /// Returns a bool that callers should check to know whether a rule was removed.
        /// </summary>
        bool DeleteRegle(System.Guid instanceIdRegle);

        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkESignataire> Signataire
        {
            get;
        }

        /// <summary>
        /// Adding a signatory returns a signature rule rather than the signatory itself.
        /// </summary>
        BkERegleDeSignature AddSignataire(BkESignataire signataire);

        [Browsable(false)]
        Valdera.Kernel.Collections.VallaraList<BkERegleDeSignature> ReglesDeSignature
        {
            get;
        }

        /// <summary>
        /// The amount is passed as a string, so any numeric checking is left to the implementation.
        /// </summary>
        BkERegleDeSignature CreateLinkToSignataire(BkESignataire signataire1, BkESignataire signataire2, string montant);

        BkERegleDeSignature ModifyRegle(BkERegleDeSignature regle, BkESignataire signataire1, BkESignataire signataire2, string montant);

        /// <summary>
        /// The second signatory id is nullable, so a rule can be looked up by one signatory alone.
        /// </summary>
        BkERegleDeSignature GetFromReglesDeSignature(System.Guid idSignataire1, System.Guid? idSignataire2);

        #endregion METHODS
    }
}
