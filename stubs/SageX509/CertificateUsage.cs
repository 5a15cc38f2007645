// Stand-in for Sage.X509.CertificateUsage of the outside X.509 certificate library (CecApi), which
// can't be had here. The bank model (Eai.Services.BankEbics.Model) only names the type, in the contract of
// IBkEBankManager.CreateAndRecordCertificat and IBkERemoteService.BankManagerCreateAndRecordCertificat;
// nothing in the program implements or calls them, so no member is given.
namespace Sage.X509
{
    /// <summary>What a certificate created by the certificate library is used for.</summary>
    public enum CertificateUsage
    {
    }
}
