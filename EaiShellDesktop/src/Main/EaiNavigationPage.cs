using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>
	/// A page that shows a portal in a web browser: it navigates to Url, posting PostData when set;
	/// the back-to-start button goes to DefaultUrl with DefaultPostData.
	/// </summary>
	public class EaiNavigationPage : EaiProcessPage
	{
		private WebBrowser _browser;
		private ToolStrip _bar = new ToolStrip();
		private string _url;
		private string _postData;

		public EaiNavigationPage(EaiMainForm mainForm, Image image, string url, string postData, string title)
		{
			_url = url;
			_postData = postData;
			TextTitle = title;
			ToolStripButton home = new ToolStripButton(title, image);
			home.Click += delegate { _url = DefaultUrl; _postData = DefaultPostData; _navigate(); };
			_bar.Items.Add(home);
			_bar.Dock = DockStyle.Top;
			Controls.Add(_bar);
		}

		public string DefaultUrl { get; set; }
		public string DefaultPostData { get; set; }

		public string Url
		{
			get { return _url; }
			set { _url = value; _navigate(); }
		}

		public string PostData
		{
			get { return _postData; }
			set { _postData = value; }
		}

		/// <summary>The browser is made when the page is first shown.</summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && _browser == null)
			{
				_browser = new WebBrowser();
				_browser.Dock = DockStyle.Fill;
				Controls.Add(_browser);
				_browser.BringToFront();
				_navigate();
			}
		}

		private void _navigate()
		{
			if (_browser == null || string.IsNullOrEmpty(_url))
				return;
			if (string.IsNullOrEmpty(_postData))
				_browser.Navigate(_url);
			else
				_browser.Navigate(new Uri(_url), null, Encoding.UTF8.GetBytes(_postData), "Content-Type: application/x-www-form-urlencoded\r\n");
		}
	}
}
