/*
 * Abstract model factory for records keyed by a mandatory Guid InstanceId. The constructor stores
 * the external name, declares InstanceId, builds the primary key index "IdxPrimaryKey" over it,
 * and switches the factory to Guid primary keys. Finally it calls an empty private hook.
 */
using System.Resources;
using Eai.Shell.Model.Shared;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using System;

namespace Eai.Shell.Model.Main
{
    [Serializable]
    public abstract class EaiShellTransactableModel : VallaraBaseObject.Factory
    {
        /// <summary>
        /// Assigned once in the constructor, before MakePrimaryKey uses it.
        /// </summary>
        public readonly VallaraProperty InstanceIdProperty;

        protected EaiShellTransactableModel(VallaraBaseWorld world, Type type, string name, string externalName)
            : base(world, type, name)
        {
            ExternalName = externalName;

            // Declare the InstanceId property
            InstanceIdProperty = new VallaraProperty(this, "InstanceId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);

            // Declare the primary key created from the InstanceId property
            MakePrimaryKey("IdxPrimaryKey", new[] { InstanceIdProperty }, "");

            // Work with Guids as primary keys
            UseGuidAsPK = true;
            
            // Runs last, so any code put in the hook sees the key already set up.
            ConstructorUserCode();
        }

        private void ConstructorUserCode()
        {
        }
    }
}
