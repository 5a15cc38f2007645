/*
 * Describes the metadata for a persisted class stored in table BkESauvegarde. The constructor
 * builds one VallaraProperty per column, with its domain (length, comparison, nullability) and
 * flags. It then adds two read-only reference properties that reach BkETypeFichier and
 * BkEHistoriqueConnexion through Guid key columns, two indexes over those columns, and the table
 * name. Properties must exist before the indexes and PropertyReferences that take them, so the
 * constructor's order matters. The NewCollection overloads and the registration key tie the
 * metadata to the concrete BkESauvegarde type.
 */
namespace Eai.Services.BankEbics.Model.Bank {
    using System;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Sql;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Reflection;
    using System.Resources;
    [System.SerializableAttribute()]
    public abstract class BkESauvegardeModel : Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel {
        /// <summary>
        /// Each descriptor below is readonly and assigned once in the constructor, so code
        /// elsewhere uses these fields, not name strings, to address the columns.
        /// </summary>
        public readonly VallaraProperty FileNameProperty;

        public readonly VallaraProperty TimeStampProperty;

        public readonly VallaraProperty NomBanqueProperty;

        public readonly VallaraProperty NomServiceProperty;

        public readonly VallaraProperty TypeFichierProperty;

        public readonly VallaraProperty InstanceIdTypeFichierProperty;

        public readonly VallaraProperty CommentaireProperty;

        public readonly VallaraProperty HistoriqueInstanceIdProperty;

        /// <summary>
        /// DateProtocole uses the timestamp DefaultDomain, while TimeStamp uses NotNullableDomain
        /// with Mandatory, so only TimeStamp is declared non-nullable.
        /// </summary>
        public readonly VallaraProperty DateProtocoleProperty;

        public readonly VallaraProperty FileNameSignature1Property;

        public readonly VallaraProperty FileNameSignature2Property;

        public readonly VallaraProperty HostIdProperty;

        public readonly VallaraProperty Issuer1Property;

        public readonly VallaraProperty Issuer2Property;

        public readonly VallaraProperty NonceProperty;

        public readonly VallaraProperty OrderIdProperty;

        public readonly VallaraProperty PartnerIdProperty;

        public readonly VallaraProperty SerialNumber1Property;

        public readonly VallaraProperty SerialNumber2Property;

        public readonly VallaraProperty TransactionIdProperty;

        public readonly VallaraProperty UserId1Property;

        public readonly VallaraProperty UserId2Property;

        /// <summary>
        /// BankFichierType and HistoriqueConnexion are navigation properties derived from the
        /// InstanceIdTypeFichier and HistoriqueInstanceId columns rather than independent values.
        /// </summary>
        public readonly VallaraProperty BankFichierTypeProperty;

        public readonly VallaraProperty HistoriqueConnexionProperty;

        /// <summary>
        /// ByDate covers TimeStamp alone, and IdxTypeFichier covers InstanceIdTypeFichier alone;
        /// the two differ in the second boolean argument passed to VallaraIndex.
        /// </summary>
        public readonly VallaraIndex ByDateIndex;

        public readonly VallaraIndex IdxTypeFichierIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="BkESauvegardeModel"/> class.
        /// </summary>
        /// <param name="world">World in which to create the class.</param>
        /// <param name="type">CLS object type to use for this class</param>
        /// <param name="name">Name of the property.</param>
        protected BkESauvegardeModel(VallaraBaseWorld world, System.Type type, string name)  : 
                base(world, type, name, "Sauvegarde") {
            // Only FileName, NomBanque and NomService call Make without the two trailing booleans
            // and pass Mandatory; every other string column passes false, true and no flags.
            FileNameProperty = new VallaraProperty(this, "FileName", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            TimeStampProperty = new VallaraProperty(this, "TimeStamp", Valdera.Kernel.DateTime.VallaraTimestamp.NotNullableDomain, VallaraProperty.Flags.Mandatory);
            // NomBanque passes Mandatory | EditMandatory where the other required columns pass
            // Mandatory alone, so it carries one extra property flag.
            NomBanqueProperty = new VallaraProperty(this, "NomBanque", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.EditMandatory);
            NomServiceProperty = new VallaraProperty(this, "NomService", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            TypeFichierProperty = new VallaraProperty(this, "TypeFichier", VallaraString.Domain.Make(40, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            // This nullable Guid is the key that BankFichierType resolves through and that
            // IdxTypeFichier indexes, so changing its name means changing both string expressions
            // below.
            InstanceIdTypeFichierProperty = new VallaraProperty(this, "InstanceIdTypeFichier", VallaraGuid.NullableDomain);
            CommentaireProperty = new VallaraProperty(this, "Commentaire", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            // HistoriqueInstanceId plays the same role for HistoriqueConnexion that
            // InstanceIdTypeFichier plays for BankFichierType.
            HistoriqueInstanceIdProperty = new VallaraProperty(this, "HistoriqueInstanceId", VallaraGuid.NullableDomain);
            DateProtocoleProperty = new VallaraProperty(this, "DateProtocole", Valdera.Kernel.DateTime.VallaraTimestamp.DefaultDomain);
            // The two signature file names allow 1024 characters, four times the 255 used for
            // FileName.
            FileNameSignature1Property = new VallaraProperty(this, "FileNameSignature1", VallaraString.Domain.Make(1024, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            FileNameSignature2Property = new VallaraProperty(this, "FileNameSignature2", VallaraString.Domain.Make(1024, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            HostIdProperty = new VallaraProperty(this, "HostId", VallaraString.Domain.Make(50, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            Issuer1Property = new VallaraProperty(this, "Issuer1", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            Issuer2Property = new VallaraProperty(this, "Issuer2", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            NonceProperty = new VallaraProperty(this, "Nonce", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            // OrderId is capped at 10 characters and UserId1/UserId2 at 40, so longer values do
            // not fit these domains.
            OrderIdProperty = new VallaraProperty(this, "OrderId", VallaraString.Domain.Make(10, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            PartnerIdProperty = new VallaraProperty(this, "PartnerId", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            SerialNumber1Property = new VallaraProperty(this, "SerialNumber1", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            SerialNumber2Property = new VallaraProperty(this, "SerialNumber2", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            TransactionIdProperty = new VallaraProperty(this, "TransactionId", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            UserId1Property = new VallaraProperty(this, "UserId1", VallaraString.Domain.Make(40, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            UserId2Property = new VallaraProperty(this, "UserId2", VallaraString.Domain.Make(40, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            // The target class is named by its full type name string and the lookup by an
            // expression on its IdxPrimaryKey index fed with InstanceIdTypeFichier; both are plain
            // strings, so a renamed class, index or column is not caught by the C# compiler.
            BankFichierTypeProperty = new VallaraProperty(this, "BankFichierType", new Valdera.Kernel.Meta.VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkETypeFichier"), "BkETypeFichier.IdxPrimaryKey(InstanceIdTypeFichier)", VallaraProperty.Flags.ReadOnly);
            // Mirrors BankFichierType, resolving a BkEHistoriqueConnexion row from
            // HistoriqueInstanceId; ReadOnly marks it as derived from that key.
            HistoriqueConnexionProperty = new VallaraProperty(this, "HistoriqueConnexion", new Valdera.Kernel.Meta.VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkEHistoriqueConnexion"), "BkEHistoriqueConnexion.IdxPrimaryKey(HistoriqueInstanceId)", VallaraProperty.Flags.ReadOnly);
            // Built after TimeStampProperty is assigned, because the index captures the property
            // instance in its array.
            ByDateIndex = new VallaraIndex(this, "ByDate", new Valdera.Kernel.Meta.VallaraProperty[] {
                        TimeStampProperty}, false, true, "", true);
            IdxTypeFichierIndex = new VallaraIndex(this, "IdxTypeFichier", new Valdera.Kernel.Meta.VallaraProperty[] {
                        InstanceIdTypeFichierProperty}, false, false, "", true);
            // Both Guid columns declare that they reference InstanceId of IBkEEbicsTransactable,
            // resolved through this.WorldObject by name.
            InstanceIdTypeFichierProperty.PropertyReferences = new Valdera.Kernel.Meta.VallaraPropertyThunk[] {
                    new Valdera.Kernel.Meta.VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId")};
            HistoriqueInstanceIdProperty.PropertyReferences = new Valdera.Kernel.Meta.VallaraPropertyThunk[] {
                    new Valdera.Kernel.Meta.VallaraPropertyThunk(this.WorldObject, "IBkEEbicsTransactable", "InstanceId")};
            // The table name is set after all columns and indexes are declared, and
            // ConstructorUserCode runs last, so any code added there sees the finished metadata.
            this.TableName = "BkESauvegarde";
            ConstructorUserCode();
        }

        /// <summary>
        /// Create a collection of VallaraProperty instances based on this VallaraClass.
        /// </summary>
        /// <returns>An instance of VallaraCollection which is a base class for all collections in the System.</returns>
        public new VallaraList<Eai.Services.BankEbics.Model.Bank.BkESauvegarde> NewCollection() {
            // The hard cast throws InvalidCastException if base.NewCollection() returns anything
            // other than a VallaraList of BkESauvegarde, such as the list built by the override
            // below.
            return ((Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkESauvegarde>) (base.NewCollection()));
        }
        
        /// <summary>
        /// Create a collection of VallaraClass instances based on this VallaraClass.
        /// </summary>
        /// <param name="contents">An array of Objects to put into the collection</param>
        /// <param name="sortExpressions">The sort expressions (default is @DomainName).</param>
        /// <param name="sortBits">The sort bits.</param>
        /// <param name="restrictingValues">The restriction values.</param>
        /// <param name="readOnly">If == true, elements of the collection cannot be modified.</param>
        /// <returns>An instance of VallaraCollection which is a base class for all collections in the System.</returns>
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
            // All arguments are passed through unchanged; overriding here makes every collection
            // for this class a typed VallaraList of BkESauvegarde.
            return new VallaraList<Eai.Services.BankEbics.Model.Bank.BkESauvegarde>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        
        protected override string GetDefaultRegistrationKey() {
            // The key is the concrete BkESauvegarde type name, not this Model class, so it must
            // follow that type if it is renamed or moved.
            return "Eai.Services.BankEbics.Model.Bank.BkESauvegarde";
        }
        
        /// <summary>
        /// Integration translation
        /// </summary>
        /// <returns>a resourceManager which enables to do translation from key</returns>
        public override ResourceManager GetResourceManager() {
            // Returns the same BkEBankBaseStrings resource set that BkEBankVisuelModel and
            // BkETypeFichierModel return, so translation keys for all three share one resource
            // file.
            return BkEBankBaseStrings.ResourceManager;
        }
        
        /// <summary>
        /// user code for constructor
        /// </summary>
        private void ConstructorUserCode() {
        }
    }
}
