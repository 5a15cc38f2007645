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
    /// <summary>
    /// Abstract metadata class that declares the stored columns, indexes and table for bank file
    /// type records, one row per file type per standard and BIC code.
    /// </summary>
    [System.SerializableAttribute()]
    public abstract class BkETypeFichierModel : Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel {
        public readonly VallaraProperty LibelleProperty;

        public readonly VallaraProperty LabelEbicsProperty;

        public readonly VallaraProperty NomMdpProperty;

        public readonly VallaraProperty LabelCFonbProperty;

        public readonly VallaraProperty CodeBicProperty;

        public readonly VallaraProperty SensProperty;

        public readonly VallaraProperty TypeNormeProperty;

        public readonly VallaraProperty NommageProperty;

        public readonly VallaraProperty TypeFichierProperty;

        public readonly VallaraIndex TypeByCodeBicIndex;

        public readonly VallaraIndex LabelEbicsIndex;

        public readonly VallaraIndex LabelCFonbIndex;

        public readonly VallaraIndex TypeEbicsCFonbBicIndex;

        public readonly VallaraIndex TypeFichierParNormeIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="BkETypeFichierModel"/> class.
        /// </summary>
        /// <param name="world">World in which to create the class.</param>
        /// <param name="type">CLS object type to use for this class</param>
        /// <param name="name">Name of the property.</param>
        protected BkETypeFichierModel(VallaraBaseWorld world, System.Type type, string name)  : 
                base(world, type, name, "TypeFichier") {
            LibelleProperty = new VallaraProperty(this, "Libelle", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            LabelEbicsProperty = new VallaraProperty(this, "LabelEbics", VallaraString.Domain.Make(30, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            NomMdpProperty = new VallaraProperty(this, "NomMdp", VallaraString.Domain.Make(20, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            LabelCFonbProperty = new VallaraProperty(this, "LabelCFonb", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            // CodeBic is capped at 11 characters, the length of a full BIC, and uses comparison
            // Sensitive where the other strings here use CaseInsensitive.
            CodeBicProperty = new VallaraProperty(this, "CodeBic", VallaraString.Domain.Make(11, VallaraString.Domain.CmpEnum.Sensitive, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            SensProperty = new VallaraProperty(this, "Sens", Valdera.Kernel.Core.VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            // The stored value is restricted to the members of BkENormeTypeFichierEnum; adding a
            // member changes what this column accepts.
            TypeNormeProperty = new VallaraProperty(this, "TypeNorme", Valdera.Kernel.Domains.VallaraCSharpEnum.Domain.MakeDomain(typeof(BkENormeTypeFichierEnum), false), VallaraProperty.Flags.Mandatory);
            NommageProperty = new VallaraProperty(this, "Nommage", VallaraString.Domain.Make(10, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            TypeFichierProperty = new VallaraProperty(this, "TypeFichier", VallaraString.Domain.Make(10, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            // Every index here is built with the same trailing arguments, so they differ only by
            // the properties they cover; keep that in mind when adding one.
            TypeByCodeBicIndex = new VallaraIndex(this, "TypeByCodeBic", new Valdera.Kernel.Meta.VallaraProperty[] {
                        CodeBicProperty}, false, true, "", true);
            LabelEbicsIndex = new VallaraIndex(this, "LabelEbics", new Valdera.Kernel.Meta.VallaraProperty[] {
                        LabelEbicsProperty}, false, true, "", true);
            LabelCFonbIndex = new VallaraIndex(this, "LabelCFonb", new Valdera.Kernel.Meta.VallaraProperty[] {
                        LabelCFonbProperty}, false, true, "", true);
            // Covers CodeBic, LabelEbics and LabelCFonb in this order, so lookups by BIC alone can
            // also use it through the leading column.
            TypeEbicsCFonbBicIndex = new VallaraIndex(this, "TypeEbicsCFonbBic", new Valdera.Kernel.Meta.VallaraProperty[] {
                        CodeBicProperty,
                        LabelEbicsProperty,
                        LabelCFonbProperty}, false, true, "", true);
            TypeFichierParNormeIndex = new VallaraIndex(this, "TypeFichierParNorme", new Valdera.Kernel.Meta.VallaraProperty[] {
                        TypeNormeProperty}, false, true, "", true);
            // The table name must be set after all properties and indexes are declared and before
            // the user hook runs.
            this.TableName = "BkETypeFichier";
            ConstructorUserCode();
        }

        /// <summary>
        /// Create a collection of VallaraProperty instances based on this VallaraClass.
        /// </summary>
        /// <returns>An instance of VallaraCollection which is a base class for all collections in the System.</returns>
        public new VallaraList<Eai.Services.BankEbics.Model.Bank.BkETypeFichier> NewCollection() {
            // The cast holds only because the override below always builds a list of
            // BkETypeFichier.
            return ((Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkETypeFichier>) (base.NewCollection()));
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
            return new VallaraList<Eai.Services.BankEbics.Model.Bank.BkETypeFichier>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        
        /// <summary>
        /// This key identifies the class at registration; renaming the class or namespace without
        /// changing it leaves the two out of step.
        /// </summary>
        protected override string GetDefaultRegistrationKey() {
            return "Eai.Services.BankEbics.Model.Bank.BkETypeFichier";
        }
        
        /// <summary>
        /// Integration translation
        /// </summary>
        /// <returns>a resourceManager which enables to do translation from key</returns>
        public override ResourceManager GetResourceManager() {
            // Labels for this class are looked up in the shared bank string resources.
            return BkEBankBaseStrings.ResourceManager;
        }
        
        /// <summary>
        /// user code for constructor
        /// </summary>
        private void ConstructorUserCode() {
        }
    }
}
