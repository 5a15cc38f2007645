using Eai.Services.BankEbics.Model.Main;
using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Eai.Services.BankEbics.Model.Bank 
{
    /// <summary>
    /// Classe abstraite de gestion directe de la classe <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionService">BkESessionService</see>.
    /// Cette classe ne doit pas être utilisée directement en gestion courante des données.
    /// Cette classe est remplacée par <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionService">BkESessionService</see>.
    /// </summary>
    [System.Serializable]
    public abstract class BkESessionServiceModel : BkEEbicsTransactableModel
    {
        #region Constructeurs

        /// <summary>
        /// Constructeur de l'instance.
        /// </summary>
        /// <param name="world">Instance de <see cref="Eai.Services.BankEbics.Model.Bank.BkEBankBase">BkEBankBase</see> propriétaire de la <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionServiceModel">BkESessionServiceModel</see>.</param>
        /// <param name="type">Type de la classe abstraite du modèle principal.</param>
        /// <param name="name">Nom du <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionServiceModel">BkESessionServiceModel</see>.</param>
        protected BkESessionServiceModel(VallaraBaseWorld world, System.Type type, string name) : base(world, type, name, "SessionService")
        {
            // InstanceService and InstanceSession are both required GUIDs. A link row needs both
            // ends, unlike the nullable InstanceSession on history records.
            this.InstanceServiceProperty = new VallaraProperty(this, "InstanceService", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);

            this.InstanceSessionProperty = new VallaraProperty(this, "InstanceSession", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);

            // Indice is the position of the service within its session. Nothing here enforces that
            // positions are unique or contiguous, so two links may share the same value.
            this.IndiceProperty = new VallaraProperty(this, "Indice", VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);

            // ServiceBank and Session resolve the two GUIDs through each target's primary key, and
            // they are the object counterparts of InstanceService and InstanceSession.
            this.ServiceBankProperty = new VallaraProperty(this, "ServiceBank", VallaraBaseObject.DefaultDomain, "BkEServiceBank.IdxPrimaryKey(InstanceService)", VallaraProperty.Flags.Mandatory);

            this.SessionProperty = new VallaraProperty(this, "Session", VallaraBaseObject.DefaultDomain, "BkESession.IdxPrimaryKey(InstanceSession)", VallaraProperty.Flags.Mandatory);

            // This lookup finds every session that uses a given service.
            this.GetByIndexSessionServiceServiceIndex = new VallaraIndex(this, "GetByIndexSessionServiceService", new VallaraProperty[] { this.InstanceServiceProperty }, false, true, "", true);

            // BkESession.SessionService reads through this index by name, so renaming it breaks
            // the session side.
            this.GetByIndexSessionServiceSessionIndex = new VallaraIndex(this, "GetByIndexSessionServiceSession", new VallaraProperty[] { this.InstanceSessionProperty }, false, true, "", true);

            // Both foreign GUIDs reference an IBkEEbicsTransactable InstanceId. These assignments
            // must come after the properties above exist.
            this.InstanceServiceProperty.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId") };

            this.InstanceSessionProperty.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId") };

            this.TableName = "BkESessionService";

            this.ConstructorUserCode();
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Crée une nouvelle collection du type <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionService">BkESessionService</see>.
        /// </summary>
        /// <returns>La <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionService">BkESessionService</see> nouvellement créée.</returns>
        public VallaraList<Eai.Services.BankEbics.Model.Bank.BkESessionService> NewCollection()
        {
            // The cast holds because the override below always returns a VallaraList of
            // BkESessionService.
            return (VallaraList<Eai.Services.BankEbics.Model.Bank.BkESessionService>)base.NewCollection();
        }

        /// <summary>
        /// Crée une nouvelle collection du type <see cref="Eai.Services.BankEbics.Model.Bank.BkESessionService">BkESessionService</see>.
        /// </summary>
        /// <param name="contents">Tableau des contenus de la liste.</param>
        /// <param name="sortExpressions">Tableau d'VallaraExpressions pour tri de la liste.</param>
        /// <param name="sortBits">Flags des tris pour tri de la liste.</param>
        /// <param name="restrictingValues">Tableau des valeurs restriction.</param>
        /// <param name="readOnly">Arguement pour la lecture seulement.</param>
        /// <returns>La collection nouvellement créée.</returns>
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<Eai.Services.BankEbics.Model.Bank.BkESessionService>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }

        /// <summary>
        /// Retourne le nom de registration
        /// </summary>
        /// <returns>le nom de registration</returns>
        protected override string GetDefaultRegistrationKey()
        {
            return "Eai.Services.BankEbics.Model.Bank.BkESessionService";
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
        /// La propriété associée à <see cref="InstanceService()"/>.
        /// </summary>
        public readonly VallaraProperty InstanceServiceProperty;

        /// <summary>
        /// La propriété associée à <see cref="InstanceSession()"/>.
        /// </summary>
        public readonly VallaraProperty InstanceSessionProperty;

        /// <summary>
        /// La propriété associée à <see cref="Indice()"/>.
        /// </summary>
        public readonly VallaraProperty IndiceProperty;

        /// <summary>
        /// La propriété associée à <see cref="ServiceBank()"/>.
        /// </summary>
        public readonly VallaraProperty ServiceBankProperty;

        /// <summary>
        /// La propriété associée à <see cref="Session()"/>.
        /// </summary>
        public readonly VallaraProperty SessionProperty;

        /// <summary>
        /// L'index associé à <see cref="GetByIndexSessionServiceService()"/>.
        /// </summary>
        public readonly VallaraIndex GetByIndexSessionServiceServiceIndex;

        /// <summary>
        /// L'index associé à <see cref="GetByIndexSessionServiceSession()"/>.
        /// </summary>
        public readonly VallaraIndex GetByIndexSessionServiceSessionIndex;

        #endregion
    }

}
