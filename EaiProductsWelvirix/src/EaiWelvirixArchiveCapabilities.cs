/*
 * Supplies the archive service's authorization details for this product: the configurable portal
 * URL, a fixed default URL, the login form body and the connection-failure text. The remaining
 * shared service capabilities are inherited from EaiWelvirixServiceCapabilities.
 */
namespace Eai.Products.Welvirix {
    using Eai.Services.Archives.Model.Archive;
    using Eai.Shell.Model.Services;
    using Valdera.Kernel.Core;

    class EaiWelvirixArchiveCapabilities : EaiWelvirixServiceCapabilities, EdiArchiveCapabilities, EaiServiceCapabilities
    {
        public string AuthorizationArchivePortalUrl
        {
            // Read from configuration on each access, falling back to the built-in URL when the
            // key is not set.
            get { return VallaraConfiguration.GetStringValue("Archive.AuthorizationPortalUrl", "https://www.portal.example/services/index_linkmenu.asp"); }
        }

        public string DefaultAuthorizationPortalUrl
        {
            get { return "https://www.portal.example/portail/home/index_home.asp"; }
        }

        /// <summary>
        /// Builds a form-encoded body. Only the login and password are URL-encoded; the country,
        /// language, service and page fields are fixed literals.
        /// </summary>
        public string GetAuthorizationPostData(string login, string password)
        {
            string and = "&";
            return 
                "CUSTOMERID=" +
                VallaraString.UrlEncode(login) +
                and +
                "PASSWORD=" +
                VallaraString.UrlEncode(password) +
                and +
                "COUNTRY=FRA" +
                and +
                "LANGUAGE=FRA" +
                and +
                "SERVICE=directArchive" +
                and +
                "PAGE=index_archivages.asp";
        }

        public string ConnectionTestProductFailed
        {
            // Formats the message with AuthorizationPortalName, which this class inherits.
            get { return EaiProductsWelvirixStrings.ConnectionTestProductFailed(AuthorizationPortalName); }
        }

        public bool HasInformationUrl()
        {
            // Fixed to false for this product.
            return false;
        }
    }
}
