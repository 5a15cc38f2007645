namespace Eai.Shell.Model.Shared {
    using Valdera.Kernel.DateTime;
    using Eai.Shell.Model.Main;

    /// <summary>
    /// Classe de persistance d'une transformation XSL.
    /// </summary>
    /// <remarks>Valdera class name is EaiXslTransform</remarks>
    public interface EaiXslTransform: IEaiShellTransactable {
        /// <summary>
        /// Property holder for 'TransformType' property.
        /// </summary>
        EaiXslTransformTransformTypeEnum TransformType { get; set;}

        /// <summary>
        /// Property holder for 'ExpirationDate' property.
        /// </summary>
        VallaraDate ExpirationDate { get; set;}
    }
}
