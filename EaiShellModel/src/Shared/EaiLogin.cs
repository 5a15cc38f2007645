namespace Eai.Shell.Model.Shared {
    using Eai.Shell.Model.Main;
    using Valdera.Kernel.DateTime;

    /// <summary>
    /// Contexte de remoting pour login / password.
    /// </summary>
    /// <remarks>Valdera class name is EaiLogin</remarks>
    public interface EaiLogin: IEaiShellTransactable {
        /// <summary>
        /// Property holder for 'SBMId' property.
        /// </summary>
        string SBMId { get; set;}

        /// <summary>
        /// Property holder for 'ServiceName' property.
        /// </summary>
        string ServiceName { get; set;}

        /// <summary>
        /// Property holder for 'Login' property.
        /// </summary>
        string Login { get; set;}

        /// <summary>
        /// Property holder for 'DecryptPassword' property.
        /// </summary>
        string DecryptPassword { get; set;}

        /// <summary>
        /// Property holder for 'Seed' property.
        /// </summary>
        string Seed { get; set;}

        /// <summary>
        /// Property holder for 'ExpirationDate' property.
        /// </summary>
        VallaraDate ExpirationDate { get; set;}

        /// <summary>
        /// Property holder for 'KeepPassword' property.
        /// </summary>
        bool KeepPassword { get; set;}

        /// <summary>
        /// Property holder for 'Password' property.
        /// </summary>
        string Password { get; set;}

        /// <summary>
        /// Property holder for 'User' property.
        /// </summary>
        string User { get; set;}

        /// <summary>
        /// Modification d'une entrée dans le fichier configuration connexion portal.
        /// </summary>
        /// <param name="loginName">Login Name</param>
        /// <param name="password">mot de passe</param>
        /// <param name="keepPassword">keep password</param>
        /// <remarks>Valdera function is 'ModifyPortalLogin'</remarks>
        void ModifyPortalLogin(string loginName, string password, bool keepPassword);

        /// <summary>
        /// Mise à jour d'un login.
        /// </summary>
        /// <param name="serviceName">nom du login (référence)</param>
        /// <param name="login">login</param>
        /// <param name="pwd">pass</param>
        /// <param name="keep">persistance du pass</param>
        /// <remarks>Valdera function is 'ModifyLogin'</remarks>
        void ModifyLogin(string serviceName, string login, string pwd, bool keep);
    }
}
