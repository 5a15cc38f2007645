namespace Eai.Services.Declarations.Desktop
{
	internal partial class EdiVatDesktopService
	{
		/// <summary>
		/// Refreshes the declarations page's buttons; the sending and polling threads call it, so it
		/// runs on the page's thread. Nothing to do before the page is built.
		/// </summary>
		private void _updatePageUI()
		{
			if (_declarationPage == null)
				return;
			if (_declarationPage.InvokeRequired)
				_declarationPage.BeginInvoke(new DisplayUIDelagate(_declarationPage.UpdateUI));
			else
				_declarationPage.UpdateUI();
		}
	}
}
