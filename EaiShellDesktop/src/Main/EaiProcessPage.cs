/*
 * Base page hosted in the main window's page area: it keeps an optional desktop service and a
 * title, and offers virtual hooks with do-nothing or negative defaults that the main window calls
 * and subclasses override. MainForm goes through the service's desktop manager when a service was
 * given, and otherwise falls back to EaiMainForm.Instance, so pages made without a service still
 * reach the window. Setting TextTitle pushes the title to the window only while this page is the
 * current one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Janus.Windows.UI.CommandBars;
using Eai.Shell.Model.Services;
using Eai.Shell.Desktop.Services;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>
	/// A page of the main window's page area: its title, its menu commands, and what the main
	/// window asks of it (refresh, close, save).
	/// </summary>
	public class EaiProcessPage : UserControl
	{
		private EaiDesktopService _desktopService;
		private string _textTitle = "";

		/// <summary>
		/// Leaves the service null, so DesktopService returns null and MainForm resolves to the
		/// singleton window.
		/// </summary>
		public EaiProcessPage()
		{
		}

		public EaiProcessPage(EaiDesktopService desktopService)
		{
			_desktopService = desktopService;
		}

		public EaiDesktopService DesktopService
		{
			get { return _desktopService; }
		}

		public EaiMainForm MainForm
		{
			get { return _desktopService != null ? _desktopService.DesktopManager.MainForm : EaiMainForm.Instance; }
		}

		/// <summary>Title shown above the page.</summary>
		public string TextTitle
		{
			get { return _textTitle; }
			set
			{
				// A null title is kept as an empty string, so TextTitle never returns null.
				_textTitle = value ?? "";
				if (MainForm != null && MainForm.CurrentPage == this)
					MainForm.ShowPageTitle(_textTitle);
			}
		}

		public virtual string ApplicationTitle
		{
			get { return ServiceCapabilities.Instance.FullApplicationName; }
		}

		public virtual Image ImageRessource
		{
			get { return null; }
		}

		public virtual int CountConfigurationPage
		{
			get { return 0; }
		}

		public virtual object GetConfigurationPage(int numPage) { return null; }
		/// <summary>
		/// The menu defaults return empty arrays rather than null, so a page that adds no commands
		/// gives the caller nothing to add.
		/// </summary>
		public virtual UICommand[] GetMenuFichierCommands() { return new UICommand[0]; }
		public virtual UICommand[] GetMenuOutilsCommands() { return new UICommand[0]; }
		/// <summary>
		/// By default a page agrees to close and reports nothing busy or unsaved.
		/// </summary>
		public virtual bool ClosePage() { return true; }
		public virtual void CloseApplication() { }
		public virtual bool CanCloseWithoutMessage() { return true; }
		public virtual bool IsBusy() { return false; }
		public virtual bool IsElementToSave() { return false; }
		public virtual void SaveBeforeEnd() { }
		public virtual void SaveConfiguration() { }
		/// <summary>
		/// The default refresh only calls UpdateUI, so a page overriding UpdateUI alone gets both
		/// behaviours.
		/// </summary>
		public virtual void RefreshDisplay() { UpdateUI(); }
		public virtual void RefreshList() { }
		public virtual void UpdateUI() { }
		public virtual void CustomizePage() { }
		public virtual bool CustomizePageEnabled() { return false; }
		public virtual bool FieldChooserEnabled() { return false; }
		public virtual void ShowFieldChooser() { }
		public virtual bool RestoreEnabled() { return false; }
		public virtual void RestoreSave() { }
		public virtual void ImportBackup() { }
		public virtual bool SelectAllElementsEnabled() { return false; }
		public virtual void RestoreDefaultView() { }
		public virtual void SelectEnregistrementIdentifiant(string strId) { }
		public virtual void UpdateAllDeclarationFromWeek(bool fromBegin) { }
		public virtual void DebugCommand(EnumDebugCommand key) { }
		public virtual bool IsArchiveAction() { return false; }
		public virtual bool ArchiveEnabled() { return false; }
		public virtual bool ArchiveItems() { return false; }
		public virtual bool DesarchiveItems() { return false; }
		public virtual bool DeleteDossierInfoSave(TreeNode tn) { return false; }

		/// <summary>The page is given the main window's type tree and folder tree.</summary>
		public virtual void RegisterTreeViewEvent(TreeView tvHead, TreeView tv) { }

		/// <summary>Shows the messages (the non-empty ones) in the main window's notification window.</summary>
		public void ShowSplashMessage(EventHandler e, string[] messages)
		{
			// Without a main window the messages are dropped.
			if (MainForm != null)
				MainForm.ShowSplash(e, messages);
		}
	}
}
