using System.IO;
using Janus.Windows.GridEX;
using Eai.Shell.Winform;
using Eai.Services.Declarations.Bizlog.Declaration.Files;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Desktop
{
	internal partial class EdiDeclarationPage
	{
		/// <summary>
		/// The declaration that a row of the follow-up grid shows; null for no row and for rows that
		/// hold no declaration (group rows, purge file rows).
		/// </summary>
		private EdiDeclaration _getDeclaration(GridEXRow row)
		{
			if (row == null)
				return null;
			EaiGridRow gridRow = row.DataRow as EaiGridRow;
			return gridRow == null ? null : gridRow.UnderlyingObject as EdiDeclaration;
		}

		/// <summary>
		/// True while the declaration is in the service's sending queue.
		/// </summary>
		private bool _isSending(string sbmId)
		{
			return _desktopService.IsDeclarationSending(sbmId);
		}

		/// <summary>
		/// Writes the declaration's document ("" for the preview), or the return report that the portal
		/// gave ("bilan"), transformed through its XSL view with that style, to an HTML file in the pages'
		/// temporary folder, for example "bilanABC.html"; null when the transform fails.
		/// </summary>
		private string _buildHtmlFileName(string style, EdiDeclaration declaration)
		{
			Directory.CreateDirectory(TempFolder);
			string filePath = Path.Combine(TempFolder, style + declaration.SBMId + ".html");
			using (FileStream output = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			{
				if (!declaration.TransformDeclarationTransformByXSLView(output, style, style == "bilan" ? EaiDeclarationFile.Create(_declarationManager, declaration).BilanFileName : declaration.GetDeclarationDocumentFileName(), declaration.Type))
					filePath = null;
			}
			return filePath;
		}
	}
}
