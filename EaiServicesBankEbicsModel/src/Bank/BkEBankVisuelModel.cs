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
    /// Abstract metadata class for the bank display label records, which hold a single label of up
    /// to 255 characters.
    /// </summary>
    [System.SerializableAttribute()]
    public abstract class BkEBankVisuelModel : Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel {
        public readonly VallaraProperty LabelProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BkEBankVisuelModel"/> class.
        /// </summary>
        /// <param name="world">World in which to create the class.</param>
        /// <param name="type">CLS object type to use for this class</param>
        /// <param name="name">Name of the property.</param>
        protected BkEBankVisuelModel(VallaraBaseWorld world, System.Type type, string name)  : 
                base(world, type, name, "BankVisuel") {
            LabelProperty = new VallaraProperty(this, "Label", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, true));
            // Set after the property is declared so that the table mapping covers the full column
            // list.
            this.TableName = "BkEBankVisuel";
            ConstructorUserCode();
        }

        /// <summary>
        /// Create a collection of VallaraProperty instances based on this VallaraClass.
        /// </summary>
        /// <returns>An instance of VallaraCollection which is a base class for all collections in the System.</returns>
        public new VallaraList<Eai.Services.BankEbics.Model.Bank.BkEBankVisuel> NewCollection() {
            // The cast holds only because the override below always returns a list of
            // BkEBankVisuel.
            return ((Valdera.Kernel.Collections.VallaraList<Eai.Services.BankEbics.Model.Bank.BkEBankVisuel>) (base.NewCollection()));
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
            return new VallaraList<Eai.Services.BankEbics.Model.Bank.BkEBankVisuel>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        
        /// <summary>
        /// The registration key repeats the full type name of the concrete class and must follow it
        /// if that class moves.
        /// </summary>
        protected override string GetDefaultRegistrationKey() {
            return "Eai.Services.BankEbics.Model.Bank.BkEBankVisuel";
        }
        
        /// <summary>
        /// Integration translation
        /// </summary>
        /// <returns>a resourceManager which enables to do translation from key</returns>
        public override ResourceManager GetResourceManager() {
            // Shares its translation resources with the other bank records.
            return BkEBankBaseStrings.ResourceManager;
        }
        
        /// <summary>
        /// user code for constructor
        /// </summary>
        private void ConstructorUserCode() {
        }
    }
}
