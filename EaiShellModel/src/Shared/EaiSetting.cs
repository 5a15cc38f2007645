namespace Eai.Shell.Model.Shared {
    using Eai.Shell.Model.Main;
    using Valdera.Kernel.Meta;

    /// <summary>
    /// Contexte de remoting settings.
    /// </summary>
    /// <remarks>Valdera class name is EaiSetting</remarks>
    public interface EaiSetting: IEaiShellTransactable {
        /// <summary>
        /// Property holder for 'Key' property.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Property holder for 'SettingValue' property.
        /// </summary>
        string SettingValue { get; set;}
    }
}
