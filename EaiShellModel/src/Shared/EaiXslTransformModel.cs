/*
 * Defines the metadata for XslTransform records. The constructor builds two properties, makes
 * TransformType the secondary key, sets the table name and then calls an empty hook. The typed
 * NewCollection goes through the base NewCollection, which builds its list through the override
 * here. That keeps the cast to VallaraList<EaiXslTransform> valid. String resources come from the
 * set shared with the other shared models.
 */
namespace Eai.Shell.Model.Shared {
    using System;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Security;
    using Eai.Shell.Model.Main;
    using System.Resources;

    /// <summary>
    /// Metadata for the XslTransform entity, stored in table EaiXslTransform.
    /// </summary>
    [Serializable]
    public abstract class EaiXslTransformModel : EaiShellTransactableModel {

        #region Instances variables

        public readonly VallaraProperty TransformTypeProperty;

        public readonly VallaraProperty ExpirationDateProperty;

        #endregion
        #region Constructors

        /// <summary>
        /// Passes world, type and name to the transactable base, along with the entity name
        /// XslTransform.
        /// </summary>
        protected EaiXslTransformModel(VallaraBaseWorld world, Type type, string name): base(world, type, name, "XslTransform") {
            // Same enum domain that EaiModel registers with the world.
            this.TransformTypeProperty = new VallaraProperty(this, "TransformType", Valdera.Kernel.Domains.VallaraCSharpEnum.Domain.MakeDomain(typeof(EaiXslTransformTransformTypeEnum), false), ((VallaraProperty.Flags)(1L)));
            // ExpirationDate uses the default date domain and the same flags value as
            // TransformType.
            this.ExpirationDateProperty = new VallaraProperty(this, "ExpirationDate", Valdera.Kernel.DateTime.VallaraDate.DefaultDomain, ((VallaraProperty.Flags)(1L)));
            // TransformType alone forms the secondary key used by the manager's xslTransforms
            // collection.
            this.MakeSecondaryKey(new VallaraProperty[] {
                        this.TransformTypeProperty}, true);
            this.TableName = "EaiXslTransform";
            this.ConstructorUserCode();
        }
        #endregion
        #region Methods

        /// <summary>
        /// The cast depends on the override below, which always returns
        /// VallaraList&lt;EaiXslTransform&gt;.
        /// </summary>
        public VallaraList<EaiXslTransform> NewCollection() {
            return ((VallaraList<EaiXslTransform>)(base.NewCollection()));
        }

        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
            // Every argument goes through unchanged; only the element type is fixed here.
            return new VallaraList<EaiXslTransform>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        #endregion
        #region Extended Methods

        /// <summary>
        /// A fixed string made of the namespace and the entity class name.
        /// </summary>
        protected override string GetDefaultRegistrationKey() {
            return "Eai.Shell.Model.Shared.EaiXslTransform";
        }

        public override System.Resources.ResourceManager GetResourceManager() {
            return EaiSharedBaseStrings.ResourceManager;
        }

        /// <summary>
        /// Empty, so the constructor's final call does nothing.
        /// </summary>
        private void ConstructorUserCode() {}

        #endregion
    }
}
