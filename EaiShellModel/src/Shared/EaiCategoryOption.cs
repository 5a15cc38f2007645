namespace Eai.Shell.Model.Shared {
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Meta;
    using Eai.Shell.Model.Main;

    /// <summary>
    /// Class DBA de categorie d'option.
    /// </summary>
    /// <remarks>Valdera class name is EaiCategoryOption</remarks>
    public interface EaiCategoryOption: IEaiShellTransactable {
        /// <summary>
        /// Property holder for 'Name' property.
        /// </summary>
        string Name { get; set;}

        /// <summary>
        /// Property holder for 'StringValue' property.
        /// </summary>
        string StringValue { get; set;}

        /// <summary>
        /// Remote counterpart is IEaiRemoteService.CategoryOptionUpdate, which takes this
        /// instance's remote key plus the same value string.
        /// </summary>
        void Update(string Valeur);
    }
}
