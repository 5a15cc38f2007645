/*
 * Keeps the service, main manager and editor page given at construction, and forwards each edit
 * request to the editor's Open. Disposing only drops the editor reference; it does not dispose the
 * editor itself.
 */
using System;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Opens VAT declarations in the VAT editor page.
	/// </summary>
	internal class EdiTvaHelper : IDisposable
	{
		private EdiVatDesktopService _service;
		private IEdiMainManager _mainManager;
		private EdiTvaEditor _editor;

		public EdiTvaHelper(EdiVatDesktopService service, IEdiMainManager mainManager, EdiTvaEditor editor)
		{
			_service = service;
			_mainManager = mainManager;
			_editor = editor;
		}

		public void EditDeclaration(EdiDeclaration declaration, EdiDeclarationPage page)
		{
			_editor.Open(declaration, page);
		}

		public void Dispose()
		{
			_editor = null;
		}
	}
}
