using System.Windows.Forms;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>A group of the group bar.</summary>
	public class EaiGroupBarItemInfo
	{
		public EaiGroupBarItemInfo(string text)
		{
			Text = text;
		}

		public string Text { get; set; }
	}

	/// <summary>An item of a group of the group bar: the page it shows and its tag.</summary>
	public class EaiGroupViewItemInfo
	{
		public EaiGroupViewItemInfo(int groupTag, string text)
		{
			GroupTag = groupTag;
			Text = text;
			ImageIndex = -1;
		}

		public int GroupTag { get; private set; }
		public string Text { get; set; }
		public ImageList LargeImageList { get; set; }
		public ImageList SmallImageList { get; set; }
		public int ImageIndex { get; set; }
		public Control Control { get; set; }
		public object Tag { get; set; }
	}
}
