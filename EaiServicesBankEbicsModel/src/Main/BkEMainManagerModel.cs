namespace Eai.Services.BankEbics.Model.Main {
    using System;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Reflection;
    using Valdera.Kernel.Sql;
    /// <summary>
    /// Abstract factory model for the main manager; it adds nothing to the base factory and only
    /// passes world, type and name through.
    /// </summary>
    [System.SerializableAttribute()]
    public abstract class BkEMainManagerModel : Valdera.Kernel.Meta.PrinoraBaseMainManager.Factory {
        /// <summary>
        /// Initializes a new instance of the <see cref="BkEMainManagerModel"/> class.
        /// </summary>
        /// <param name="world">World in which to create the class.</param>
        /// <param name="type">CLS object type to use for this class</param>
        /// <param name="name">Name of the property.</param>
        protected BkEMainManagerModel(VallaraBaseWorld world, System.Type type, string name)  : 
                base(world, type, name) {
        }
    }
}
