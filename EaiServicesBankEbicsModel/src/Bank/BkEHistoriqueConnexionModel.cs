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
    /// Classe abstraite de gestion directe de la classe <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion">BkEHistoriqueConnexion</see>.
    /// Cette classe ne doit pas être utilisée directement en gestion courante des données.
    /// Cette classe est remplacée par <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion">BkEHistoriqueConnexion</see>.
    /// </summary>
    [System.Serializable]
    public abstract class BkEHistoriqueConnexionModel : BkEEbicsTransactableModel
    {
        #region Constructeurs

        /// <summary>
        /// Constructeur de l'instance.
        /// </summary>
        /// <param name="world">Instance de <see cref="Eai.Services.BankEbics.Model.Bank.BkEBankBase">BkEBankBase</see> propriétaire de la <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexionModel">BkEHistoriqueConnexionModel</see>.</param>
        /// <param name="type">Type de la classe abstraite du modèle principal.</param>
        /// <param name="name">Nom du <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexionModel">BkEHistoriqueConnexionModel</see>.</param>
        protected BkEHistoriqueConnexionModel(VallaraBaseWorld world, System.Type type, string name) : base(world, type, name, "HistoriqueConnexion")
        {
            // Each property is registered on this model by the name string passed here, so
            // renaming a string without renaming the matching accessor and column breaks the
            // mapping between them.
            this.InstanceIdServiceProperty = new VallaraProperty(this, "InstanceIdService", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);

            this.EtatTransfertProperty = new VallaraProperty(this, "EtatTransfert", VallaraCSharpEnum.Domain.MakeDomain(typeof(BkEEtatTransfert), false), VallaraProperty.Flags.Mandatory);

            // InstanceSession is nullable, so a history record can exist without being tied to any
            // session.
            this.InstanceSessionProperty = new VallaraProperty(this, "InstanceSession", VallaraGuid.NullableDomain);

            this.LibelleErreurProperty = new VallaraProperty(this, "LibelleErreur", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            // This stamp must not be null and backs the TimeStamp index, so every saved record
            // needs a value for it.
            this.LastModificationStampProperty = new VallaraProperty(this, "LastModificationStamp", VallaraTimestamp.NotNullableDomain, VallaraProperty.Flags.Mandatory);

            this.LibelleConnexionProperty = new VallaraProperty(this, "LibelleConnexion", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            this.NomServiceProperty = new VallaraProperty(this, "NomService", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            this.NomBanqueProperty = new VallaraProperty(this, "NomBanque", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            // Unlike the constrained fields, NomSession uses the longer Make overload with two
            // extra flags, the same form used for other optional text such as FileName and
            // Commentaire.
            this.NomSessionProperty = new VallaraProperty(this, "NomSession", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            this.InstanceIdHistoriqueProperty = new VallaraProperty(this, "InstanceIdHistorique", VallaraGuid.NullableDomain);

            this.FileNameProperty = new VallaraProperty(this, "FileName", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            // OrderId holds at most 4 characters, so a longer order identifier fails the domain
            // check instead of being cut short.
            this.OrderIdProperty = new VallaraProperty(this, "OrderId", VallaraString.Domain.Make(4, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            this.TestProperty = new VallaraProperty(this, "Test", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);

            this.FromDateProperty = new VallaraProperty(this, "FromDate", VallaraTimestamp.DefaultDomain);

            this.ToDateProperty = new VallaraProperty(this, "ToDate", VallaraTimestamp.DefaultDomain);

            this.CommentaireProperty = new VallaraProperty(this, "Commentaire", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            // Mode is read-only and transient and is marked as a result right after. The model
            // computes it, so nothing should write it and it never reaches the table.
            this.ModeProperty = new VallaraProperty(this, "Mode", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.ReadOnly);
            
            // This has to follow the creation of ModeProperty, since it changes that property
            // instance.
            this.ModeProperty.SetIsResult();

            this.CreationStampProperty = new VallaraProperty(this, "CreationStamp", VallaraTimestamp.NotNullableDomain, VallaraProperty.Flags.Mandatory);

            this.ModificationStampProperty = new VallaraProperty(this, "ModificationStamp", VallaraTimestamp.NotNullableDomain, VallaraProperty.Flags.Mandatory);

            this.IdCmdProperty = new VallaraProperty(this, "IdCmd", VallaraString.Domain.Make(40, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            this.TransactionIdProperty = new VallaraProperty(this, "TransactionId", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            // PartnerID and HostID hold at most 36 characters each.
            this.PartnerIDProperty = new VallaraProperty(this, "PartnerID", VallaraString.Domain.Make(36, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            this.HostIDProperty = new VallaraProperty(this, "HostID", VallaraString.Domain.Make(36, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            this.TypeFichierProperty = new VallaraProperty(this, "TypeFichier", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            this.NonceProperty = new VallaraProperty(this, "Nonce", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None, false, true));

            this.DateProtocoleProperty = new VallaraProperty(this, "DateProtocole", VallaraTimestamp.DefaultDomain);

            this.FileTempProperty = new VallaraProperty(this, "FileTemp", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            this.FileTempNameProperty = new VallaraProperty(this, "FileTempName", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Strict, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            // Signatures are a collection loaded through BkESignature.SignatureTransfert using
            // this record's InstanceId, so the record keeps no column for them.
            this.SignatureProperty = new VallaraProperty(this, "Signature", VallaraCollection.DefaultDomain, "BkESignature.SignatureTransfert(InstanceId)");

            // This Sauvegarde is an expression property: it is resolved through the BkESauvegarde
            // primary key from InstanceIdHistorique and is not stored. It is empty when
            // InstanceIdHistorique is null, which its nullable domain allows.
            this.SauvegardeProperty = new VallaraProperty(this, "Sauvegarde", new VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkESauvegarde"), "BkESauvegarde.IdxPrimaryKey(InstanceIdHistorique)", VallaraProperty.Flags.None);

            // Lookup on LastModificationStamp, built with the same argument pattern as the other
            // two indexes. Keep the three consistent if one is changed.
            this.TimeStampIndex = new VallaraIndex(this, "TimeStamp", new VallaraProperty[] { this.LastModificationStampProperty }, false, true, "", true);

            // Lookup by IdCmd. IdCmd is an optional string of at most 40 characters, so entries
            // whose IdCmd is empty may also be looked up through this index.
            this.HistoriqueByCmdIndex = new VallaraIndex(this, "HistoriqueByCmd", new VallaraProperty[] { this.IdCmdProperty }, false, true, "", true);

            this.HistoriqueBySauvegardeIndex = new VallaraIndex(this, "HistoriqueBySauvegarde", new VallaraProperty[] { this.InstanceIdHistoriqueProperty }, false, true, "", true);

            // The InstanceIdHistorique value has to point at the InstanceId of an
            // IBkEEbicsTransactable. This line is what ties this record to the one it was copied
            // from, and the HistoriqueBySauvegarde index and the Sauvegarde lookup both follow
            // that link.
            this.InstanceIdHistoriqueProperty.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId") };

            // The table name must match the persisted table. It is set after all properties and
            // indexes are declared.
            this.TableName = "BkEHistoriqueConnexion";

            // This lets the base model manage the creation and modification stamps. They are
            // declared above as not nullable.
            this.SupportsSystemTimestamps = true;

            // The hook has to stay last so that custom code sees every property and index already
            // built.
            this.ConstructorUserCode();
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Crée une nouvelle collection du type <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion">BkEHistoriqueConnexion</see>.
        /// </summary>
        /// <returns>La <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion">BkEHistoriqueConnexion</see> nouvellement créée.</returns>
        public VallaraList<Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion> NewCollection()
        {
            // The cast is sound only because the override below always builds a VallaraList of this
            // entity.
            return (VallaraList<Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion>)base.NewCollection();
        }

        /// <summary>
        /// Crée une nouvelle collection du type <see cref="Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion">BkEHistoriqueConnexion</see>.
        /// </summary>
        /// <param name="contents">Tableau des contenus de la liste.</param>
        /// <param name="sortExpressions">Tableau d'VallaraExpressions pour tri de la liste.</param>
        /// <param name="sortBits">Flags des tris pour tri de la liste.</param>
        /// <param name="restrictingValues">Tableau des valeurs restriction.</param>
        /// <param name="readOnly">Arguement pour la lecture seulement.</param>
        /// <returns>La collection nouvellement créée.</returns>
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }

        /// <summary>
        /// Retourne le nom de registration
        /// </summary>
        /// <returns>le nom de registration</returns>
        protected override string GetDefaultRegistrationKey()
        {
            // This key has to match the concrete entity's full type name, not this abstract
            // model's, so it resolves to BkEHistoriqueConnexion.
            return "Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion";
        }

        /// <summary>
        /// Retourne un objet <see cref="Valdera.Kernel.Resource.VallaraResourceManager">VallaraResourceManager</see> décrivant les chaînes de ressources spécifiques à l'entité @qlist.value().
        /// </summary>
        /// <returns>Un objet <see cref="Valdera.Kernel.Resource.VallaraResourceManager">VallaraResourceManager</see> contenant les ressources spécifiques à cette entité.</returns>
        public override System.Resources.ResourceManager GetResourceManager()
        {
            // All models in this namespace share the BkEBankBase string resources.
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
        /// La propriété associée à <see cref="InstanceIdService()"/>.
        /// </summary>
        public readonly VallaraProperty InstanceIdServiceProperty;

        /// <summary>
        /// La propriété associée à <see cref="EtatTransfert()"/>.
        /// </summary>
        public readonly VallaraProperty EtatTransfertProperty;

        /// <summary>
        /// La propriété associée à <see cref="InstanceSession()"/>.
        /// </summary>
        public readonly VallaraProperty InstanceSessionProperty;
        
        /// <summary>
        /// La propriété associée à <see cref="LibelleErreur()"/>.
        /// </summary>
        public readonly VallaraProperty LibelleErreurProperty;

        /// <summary>
        /// La propriété associée à <see cref="LastModificationStamp()"/>.
        /// </summary>
        public readonly VallaraProperty LastModificationStampProperty;

        /// <summary>
        /// La propriété associée à <see cref="LibelleConnexion()"/>.
        /// </summary>
        public readonly VallaraProperty LibelleConnexionProperty;

        /// <summary>
        /// La propriété associée à <see cref="NomService()"/>.
        /// </summary>
        public readonly VallaraProperty NomServiceProperty;

        /// <summary>
        /// La propriété associée à <see cref="NomBanque()"/>.
        /// </summary>
        public readonly VallaraProperty NomBanqueProperty;

        /// <summary>
        /// La propriété associée à <see cref="NomSession()"/>.
        /// </summary>
        public readonly VallaraProperty NomSessionProperty;

        /// <summary>
        /// La propriété associée à <see cref="InstanceIdHistorique()"/>.
        /// </summary>
        public readonly VallaraProperty InstanceIdHistoriqueProperty;
        
        /// <summary>
        /// La propriété associée à <see cref="FileName()"/>.
        /// </summary>
        public readonly VallaraProperty FileNameProperty;

        /// <summary>
        /// La propriété associée à <see cref="OrderId()"/>.
        /// </summary>
        public readonly VallaraProperty OrderIdProperty;

        /// <summary>
        /// La propriété associée à <see cref="Test()"/>.
        /// </summary>
        public readonly VallaraProperty TestProperty;

        /// <summary>
        /// La propriété associée à <see cref="FromDate()"/>.
        /// </summary>
        public readonly VallaraProperty FromDateProperty;

        /// <summary>
        /// La propriété associée à <see cref="ToDate()"/>.
        /// </summary>
        public readonly VallaraProperty ToDateProperty;

        /// <summary>
        /// La propriété associée à <see cref="Commentaire()"/>.
        /// </summary>
        public readonly VallaraProperty CommentaireProperty;

        /// <summary>
        /// La propriété associée à <see cref="Mode()"/>.
        /// </summary>
        public readonly VallaraProperty ModeProperty;

        /// <summary>
        /// La propriété associée à <see cref="IdCmd()"/>.
        /// </summary>
        public readonly VallaraProperty IdCmdProperty;

        /// <summary>
        /// La propriété associée à <see cref="TransactionId()"/>.
        /// </summary>
        public readonly VallaraProperty TransactionIdProperty;

        /// <summary>
        /// La propriété associée à <see cref="PartnerID()"/>.
        /// </summary>
        public readonly VallaraProperty PartnerIDProperty;

        /// <summary>
        /// La propriété associée à <see cref="HostID()"/>.
        /// </summary>
        public readonly VallaraProperty HostIDProperty;

        /// <summary>
        /// La propriété associée à <see cref="TypeFichier()"/>.
        /// </summary>
        public readonly VallaraProperty TypeFichierProperty;

        /// <summary>
        /// La propriété associée à <see cref="Nonce()"/>.
        /// </summary>
        public readonly VallaraProperty NonceProperty;

        /// <summary>
        /// La propriété associée à <see cref="DateProtocole()"/>.
        /// </summary>
        public readonly VallaraProperty DateProtocoleProperty;

        /// <summary>
        /// La propriété associée à <see cref="FileTemp()"/>.
        /// </summary>
        public readonly VallaraProperty FileTempProperty;
        
        /// <summary>
        /// La propriété associée à <see cref="FileTempName()"/>.
        /// </summary>
        public readonly VallaraProperty FileTempNameProperty;

        /// <summary>
        /// La propriété associée à <see cref="Signature()"/>.
        /// </summary>
        public readonly VallaraProperty SignatureProperty;

        /// <summary>
        /// La propriété associée à <see cref="Sauvegarde()"/>.
        /// </summary>
        public readonly VallaraProperty SauvegardeProperty;

        /// <summary>
        /// L'index associé à <see cref="TimeStamp()"/>.
        /// </summary>
        public readonly VallaraIndex TimeStampIndex;

        /// <summary>
        /// L'index associé à <see cref="HistoriqueByCmd()"/>.
        /// </summary>
        public readonly VallaraIndex HistoriqueByCmdIndex;

        /// <summary>
        /// L'index associé à <see cref="HistoriqueBySauvegarde()"/>.
        /// </summary>
        public readonly VallaraIndex HistoriqueBySauvegardeIndex;

        #endregion
    }

}
