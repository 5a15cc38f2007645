namespace PluginViewer.DIVERS
{
	/// <summary>The row of the divers report: the whole text of the file.</summary>
	public class EditionContenuFichierDivers
	{
		public string Contenu { get; set; }
	}
}
