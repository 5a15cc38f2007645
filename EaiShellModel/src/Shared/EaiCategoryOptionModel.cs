/*
 * Defines the metadata for category option records: two mandatory string properties, the backing
 * table name and factories for typed lists. Subclasses supply the world and type, and the base
 * receives "CategoryOption" as the entity name.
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
    /// <summary>
    /// Metadata for the CategoryOption entity (a named option value), stored in table
    /// EaiCategoryOption; the manager's categoryOptions collection reads it by its primary key.
    /// </summary>
    [Serializable]
    public abstract class EaiCategoryOptionModel : EaiShellTransactableModel
    {
        public readonly VallaraProperty NameProperty;

        public readonly VallaraProperty StringValueProperty;

        protected EaiCategoryOptionModel(VallaraBaseWorld world, Type type, string name)
            : base(world, type, name, "CategoryOption")
        {
            // Name uses a string domain made with 64 and exact comparison, with no character
            // constraint; StringValue below uses 100.
            NameProperty = new VallaraProperty(this, "Name", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Exact, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);
            StringValueProperty = new VallaraProperty(this, "StringValue", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.Exact, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

            // TableName is set last, after both properties are created.
            TableName = "EaiCategoryOption";
        }

        /// <summary>
        /// Hides the base factory to return a typed list; the cast relies on the base producing the
        /// list built by the override below.
        /// </summary>
        public new VallaraList<EaiCategoryOption> NewCollection()
        {
            return (VallaraList<EaiCategoryOption>) base.NewCollection();
        }

        public override VallaraCollection NewCollection(object[] contents,
                                            VallaraExpression[] sortExpressions, int sortBits,
                                            object[] restrictingValues, bool readOnly)
        {
            return new VallaraList<EaiCategoryOption>(this, contents, sortExpressions, sortBits,
                                              restrictingValues, readOnly);
        }

        /// <summary>
        /// The key is the full name of the concrete EaiCategoryOption class.
        /// </summary>
        protected override string GetDefaultRegistrationKey()
        {
            return "Eai.Shell.Model.Shared.EaiCategoryOption";
        }

        /// <summary>
        /// Localized texts for this model come from the shared strings resource.
        /// </summary>
        public override ResourceManager GetResourceManager()
        {
            return EaiSharedBaseStrings.ResourceManager;
        }
    }
}
