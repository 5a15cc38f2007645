namespace Eai.Shell.Model.Shared {
    
    /// <summary>
    /// Delegue appellé par la tache asynchrone récuperer le login et le mot de passe d'un compte sage portal.
    /// </summary>
    /// <param name="login">login</param>
    /// <param name="test">si on test le compte</param>
    /// <returns>{login; mot de passe; type de validation (Valide, Non valide, Incomplet)}</returns>
    public delegate object[] AskPasswordPortal(string login, bool test);
}
