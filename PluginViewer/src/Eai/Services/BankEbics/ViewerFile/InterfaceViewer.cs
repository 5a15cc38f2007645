namespace Eai.Services.BankEbics.ViewerFile
{
	/// <summary>
	/// The bank-file viewer as its host sees it: a file of a standard (SEPA, CFONB, SWIFT, DIVERS)
	/// rendered to PDF, its signature summary rendered to PDF, or the file printed. Colours are
	/// System.Drawing.Color values boxed in object.
	/// </summary>
	public interface InterfaceViewer
	{
		byte[] LoadDocument(string currentApplicationFolder, string bankName, string nomService, string cheminFichier, string typeMDP, string title, string typeNorme, string imageBandeau, string imageFiller, string imageLogo, object Titre, object sousTitre, object fondBandeau);

		byte[] LoadDocumentSignature(string currentApplicationFolder, string bankName, string nomService, string cheminFichier, string typeMDP, string title, string typeNorme, string commonName, string imageFiller, string imageLogo, object Titre, object sousTitre);

		void Print(string currentApplicationFolder, string bankName, string nomService, string cheminFichier, string typeMDP, string title, string typeNorme, string imageBandeau, string imageFiller, string imageLogo, object Titre, object sousTitre, object fondBandeau);
	}
}
