namespace PluginViewer.Signature
{
	/// <summary>
	/// Signature report of a file of another standard: the file is not read, its summary gives
	/// the file's data only.
	/// </summary>
	public static class EditionSignatureDiversHelper
	{
		public static byte[] Edition(string currentApplicationFolder, string banque, string service, string fileData, string typeMDP, string title, string commonName, string imageFiller, string imageLogo, System.Drawing.Color colorTitre, System.Drawing.Color colorSubTitle)
		{
			return new EditionFichierSignatureSepa(currentApplicationFolder, banque, service, fileData, typeMDP, title, commonName, imageFiller, imageLogo, colorTitre, colorSubTitle).PrintToPdf();
		}
	}
}
