using System;
using System.Windows.Forms;
using Eai.Shell.Desktop.Main;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// The "showViewer" page of the declarations service: shows a declaration's preview, statement
	/// or a portal page (an HTML or PDF file, or a URL) in a browser, under the given title.
	/// </summary>
	internal class EdiShowView : EaiProcessPage
	{
		private WebBrowser _browser;
		private EdiDeclarationDeclarationTypeEnum _type;

		public EdiShowView(EdiVatDesktopService desktopService) : base(desktopService)
		{
			_browser = new WebBrowser();
			_browser.Dock = DockStyle.Fill;
			Controls.Add(_browser);
		}

		public string TitleBar
		{
			get { return TextTitle; }
			set { TextTitle = value; }
		}

		/// <summary>
		/// Type of the declarations the shown document belongs to.
		/// </summary>
		public EdiDeclarationDeclarationTypeEnum Type
		{
			get { return _type; }
		}

		public void ViewData(string url, EdiDeclarationDeclarationTypeEnum type)
		{
			_type = type;
			_browser.Navigate(url);
		}
	}
}
