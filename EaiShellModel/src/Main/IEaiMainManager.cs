namespace Eai.Shell.Model.Main {
    using Eai.Shell.Model.Shared;
    using Sage.Common.Tools.Services;
    using Valdera.Kernel.Meta;

    /// <summary>
    /// Gestionnaire principal du processus Eai.Shell, responsable du démarrage.
    /// </summary>
    /// <remarks>Valdera class name is EaiMainManager</remarks>
    public interface IEaiMainManager : VallaraMainManager, ISctServiceContainerProvider {
        /// <summary>
        /// Propriété de navigation vers le SharedManager.
        /// </summary>
        IEaiSharedManager SharedManager {get;}
    }
}
