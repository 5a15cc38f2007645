/*
 * Abstract model factory for key/value settings stored in the "EaiSetting" table. It builds on the
 * Guid-keyed transactable base with the external name "Setting". It declares a mandatory Key of at
 * most 64 characters and a mandatory SettingValue of at most 100, and indexes Key as a secondary
 * key. Collection creation always yields VallaraList<EaiSetting>, and the class supplies a fixed
 * registration key and the shared resource strings.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Eai.Shell.Model.Main;
using System;
using System.Resources;


namespace Eai.Shell.Model.Shared
{
    [Serializable]
    public abstract class EaiSettingModel : EaiShellTransactableModel
    {
        public readonly VallaraProperty KeyProperty;

        public readonly VallaraProperty SettingValueProperty;

        /// <summary>
        /// A separate private hook; the base class's ConstructorUserCode is private too, so each
        /// constructor calls only its own.
        /// </summary>
        void ConstructorUserCode()
        {
        }

        protected EaiSettingModel(VallaraBaseWorld world, Type type, string name)
            : base(world, type, name, "Setting")
        {
            // Exact comparison with no character constraint; values longer than 64 characters fall
            // outside the domain.
            KeyProperty = new VallaraProperty(this, "Key", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Exact, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            SettingValueProperty = new VallaraProperty(this, "SettingValue", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Exact, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
    
            // Index over Key alone, added next to the InstanceId primary key that the base
            // constructor already declared.
            MakeSecondaryKey(new[] {KeyProperty}, true);

            TableName = "EaiSetting";
            
            // Runs after the table name and keys are set, so hook code sees the finished setup.
            ConstructorUserCode();
        }




        /// <summary>
        /// The cast relies on base.NewCollection() reaching the override below, which always builds
        /// a VallaraList&lt;EaiSetting&gt;.
        /// </summary>
        public new VallaraList<EaiSetting> NewCollection()
        {
            return (VallaraList<EaiSetting>) base.NewCollection();
        }

        /// <summary>
        /// Passes every argument through unchanged, so contents, sort order, restrictions and the
        /// read-only flag all reach the typed list.
        /// </summary>
        public override VallaraCollection NewCollection(object[] contents,
                                            VallaraExpression[] sortExpressions, int sortBits,
                                            object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<EaiSetting>(this, contents, sortExpressions, sortBits,
                                              restrictingValues, readOnly);
        }

        protected override string GetDefaultRegistrationKey()
        {
            // A literal string, so it stays the same if this class or its namespace is renamed.
            return "Eai.Shell.Model.Shared.EaiSetting";
        }

        public override ResourceManager GetResourceManager()
        {
            // Resource strings come from the shared EaiSharedBaseStrings set, not a per-model set.
            return EaiSharedBaseStrings.ResourceManager;
        }
    }
}
