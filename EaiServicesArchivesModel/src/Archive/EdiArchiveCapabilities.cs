namespace Eai.Services.Archives.Model.Archive
{
    /// <summary>
    /// Capabilities of the archives service: the archive portal's address and the data posted to
    /// log in to it.
    /// </summary>
    public interface EdiArchiveCapabilities : Eai.Shell.Model.Services.EaiServiceCapabilities
    {
        string AuthorizationArchivePortalUrl { get; }
        string DefaultAuthorizationPortalUrl { get; }
        string GetAuthorizationPostData(string login, string password);
        string ConnectionTestProductFailed { get; }
        bool HasInformationUrl();
    }
}
