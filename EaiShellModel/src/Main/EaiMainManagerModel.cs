/*
 * Declares an abstract, serializable Factory subtype that only passes its world, type and name to
 * the base constructor and adds nothing else.
 */
namespace Eai.Shell.Model.Main {
    using System;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using static Valdera.Kernel.Meta.PrinoraBaseMainManager;
    using Sage.Common.Tools.Configuration;

    [Serializable]
    public abstract class EaiMainManagerModel : Factory {
        protected EaiMainManagerModel(VallaraBaseWorld world, Type type, string name) : base(world, type, name) {
        }
    }
}
