/*
 * Registers the declarations entry in the desktop group bar on first use and caches the tag the
 * desktop manager returns, so later calls reuse it.
 */
using Eai.Shell.Desktop.Services;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Winform;
using Valdera.Kernel.Core;


namespace Eai.Services.Declarations.Desktop
{
	// *******************************************************************************
	// EdiDesktop
	// *******************************************************************************
	internal static class EdiDesktop
	{
		// *******************************************************************************
		// GetDeclarationsTag
		// *******************************************************************************
		public static int GetDeclarationsTag(EaiDesktopManager desktopManager)
		{
			if (_declarationsTag == -1)
			{
				EaiGroupBarItemInfo item = new EaiGroupBarItemInfo(EdiDesktopStringsBase.DeclarationTitle);
				_declarationsTag = desktopManager.AddGroupBarItem(item, false, 0);
			}
			return _declarationsTag;
		}
		/// <summary>
		/// -1 marks not yet registered; once set, the tag is kept for the life of the process and
		/// later calls ignore the manager passed in.
		/// </summary>
		private static int _declarationsTag = -1;
	}
}
