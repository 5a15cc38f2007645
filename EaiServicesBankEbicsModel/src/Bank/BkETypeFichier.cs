/*
 * Declares a file-type definition with labels, a BIC code, a direction flag, a norm enum, a naming
 * value and a type string. Update sets only nommage, nomMdp and typeFichier, and the rest go
 * through the setters.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Services.BankEbics.Model.Main;

using BaseStrings = Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings;

namespace Eai.Services.BankEbics.Model.Bank
{
    public interface BkETypeFichier : IBkEEbicsTransactable, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, IVallaraInstanceIdHolder
    {
        #region ACCESSEURS
        string Libelle
        {
            get;
            set;
        }
        string LabelEbics
        {
            get;
            set;
        }
        string NomMdp
        {
            get;
            set;
        }
        string LabelCFonb
        {
            get;
            set;
        }
        string CodeBic
        {
            get;
            set;
        }
        /// <summary>
        /// A bool here, whereas BkEServiceBank.Mode uses the BkETypeSens enum, so the two are not
        /// directly interchangeable.
        /// </summary>
        bool Sens
        {
            get;
            set;
        }
        BkENormeTypeFichierEnum TypeNorme
        {
            get;
            set;
        }
        string Nommage
        {
            get;
            set;
        }
        string TypeFichier
        {
            get;
            set;
        }
        #endregion ACCESSEURS
        #region CONSTRUCTOR
        void Update(string nommage, string nomMdp, string typeFichier);
        #endregion CONSTRUCTOR
    }
}
