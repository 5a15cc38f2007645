using Eai.Services.BankEbics.Model.Main;
using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Eai.Services.BankEbics.Model.Bank 
{
    /// <summary>
    /// Classe abstraite de gestion directe de la classe <see cref="Eai.Services.BankEbics.Model.Bank.BkESession">BkESession</see>.
    /// Cette classe ne doit pas être utilisée directement en gestion courante des données.
    /// Cette classe est remplacée par <see cref="Eai.Services.BankEbics.Model.Bank.BkESession">BkESession</see>.
    /// </summary>
    [System.Serializable]
    public abstract class BkESessionModel : BkEEbicsTransactableModel
    {
        #region Constructeurs

        /// <summary>
        /// Constructeur de l'instance.
        /// </summary>
        /// <param name="world">Instance de <see cref="Eai.Services.BankEbics.Model.Bank.BkEBankBase">BkEBankBase</see> propriétaire de la <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionModel">BkESessionModel</see>.</param>
        /// <param name="type">Type de la classe abstraite du modèle principal.</param>
        /// <param name="name">Nom du <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionModel">BkESessionModel</see>.</param>
        protected BkESessionModel(VallaraBaseWorld world, System.Type type, string name) : base(world, type, name, "Session")
        {
            // NomSession is constrained and holds at most 100 characters, the same length as
            // NomSession in the history records.
            this.NomSessionProperty = new VallaraProperty(this, "NomSession", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            // NbTentative is an Int32 and constrained. This domain sets no range, so checking for
            // zero or negative counts is left to the caller.
            this.NbTentativeProperty = new VallaraProperty(this, "NbTentative", VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);

            // HeureDeb and HeureFin are time-of-day values with no date part. Nothing here checks
            // that the start comes before the end, so a window that crosses midnight is not
            // rejected at this level.
            this.HeureDebProperty = new VallaraProperty(this, "HeureDeb", VallaraTime.DefaultDomain, VallaraProperty.Flags.Mandatory);

            this.HeureFinProperty = new VallaraProperty(this, "HeureFin", VallaraTime.DefaultDomain, VallaraProperty.Flags.Mandatory);

            // The service links for a session are loaded through the
            // GetByIndexSessionServiceSession index on BkESessionService. Renaming that index
            // there breaks this lookup string.
            this.SessionServiceProperty = new VallaraProperty(this, "SessionService", VallaraCollection.DefaultDomain, "BkESessionService.GetByIndexSessionServiceSession(InstanceId)", VallaraProperty.Flags.None);

            // Table name and registration key must both stay aligned with the concrete BkESession
            // entity.
            this.TableName = "BkESession";

            this.ConstructorUserCode();
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Crée une nouvelle collection du type <see cref="Eai.Services.BankEbics.Model.Bank.BkESession">BkESession</see>.
        /// </summary>
        /// <returns>La <see cref="Eai.Services.BankEbics.Model.Bank.BkESession">BkESession</see> nouvellement créée.</returns>
        public VallaraList<Eai.Services.BankEbics.Model.Bank.BkESession> NewCollection()
        {
            // The cast holds because the override below always returns a VallaraList of BkESession.
            return (VallaraList<Eai.Services.BankEbics.Model.Bank.BkESession>)base.NewCollection();
        }

        /// <summary>
        /// Crée une nouvelle collection du type <see cref="Eai.Services.BankEbics.Model.Bank.BkESession">BkESession</see>.
        /// </summary>
        /// <param name="contents">Tableau des contenus de la liste.</param>
        /// <param name="sortExpressions">Tableau d'VallaraExpressions pour tri de la liste.</param>
        /// <param name="sortBits">Flags des tris pour tri de la liste.</param>
        /// <param name="restrictingValues">Tableau des valeurs restriction.</param>
        /// <param name="readOnly">Arguement pour la lecture seulement.</param>
        /// <returns>La collection nouvellement créée.</returns>
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<Eai.Services.BankEbics.Model.Bank.BkESession>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }

        /// <summary>
        /// Retourne le nom de registration
        /// </summary>
        /// <returns>le nom de registration</returns>
        protected override string GetDefaultRegistrationKey()
        {
            return "Eai.Services.BankEbics.Model.Bank.BkESession";
        }

        /// <summary>
        /// Retourne un objet <see cref="Valdera.Kernel.Resource.VallaraResourceManager">VallaraResourceManager</see> décrivant les chaînes de ressources spécifiques à l'entité @qlist.value().
        /// </summary>
        /// <returns>Un objet <see cref="Valdera.Kernel.Resource.VallaraResourceManager">VallaraResourceManager</see> contenant les ressources spécifiques à cette entité.</returns>
        public override System.Resources.ResourceManager GetResourceManager()
        {
            return Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings.ResourceManager;
        }

        #endregion

        #region Fonctions utilisateurs autour des constructeurs

        /// <summary>
        /// Méthode appelée à la fin du constructeur par défaut pour ajout
        /// de code personnalisé par l'utilisateur.
        /// </summary>
        private void ConstructorUserCode()
        {
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// La propriété associée à <see cref="NomSession()"/>.
        /// </summary>
        public readonly VallaraProperty NomSessionProperty;

        /// <summary>
        /// La propriété associée à <see cref="NbTentative()"/>.
        /// </summary>
        public readonly VallaraProperty NbTentativeProperty;

        /// <summary>
        /// La propriété associée à <see cref="HeureDeb()"/>.
        /// </summary>
        public readonly VallaraProperty HeureDebProperty;

        /// <summary>
        /// La propriété associée à <see cref="HeureFin()"/>.
        /// </summary>
        public readonly VallaraProperty HeureFinProperty;

        /// <summary>
        /// La propriété associée à <see cref="SessionService()"/>.
        /// </summary>
        public readonly VallaraProperty SessionServiceProperty;

        #endregion
    }

}
