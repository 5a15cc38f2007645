namespace Eai.Shell.Model.Main {

    using Valdera.Kernel.Meta;

    /// <summary>
    /// Support de la transaction de l'objet.
    /// </summary>
    /// <remarks>Valdera class name is EaiShellTransactable</remarks>
    public interface IEaiShellTransactable : VallaraTransactable{
        /// <summary>
        /// Gestionnaire principal.
        /// </summary>
        IEaiMainManager MainManager { get; }
    }
}
