using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Janus.Windows.Common;
using Janus.Windows.UI;
using Janus.Windows.UI.CommandBars;
using Valdera.Desktop.Forms;
using Valdera.Kernel.Core;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop.Services;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>
	/// The main window: menus and tool bar, the group bar of the services with the type and folder
	/// trees below it, and the page area.
	/// </summary>
	public class EaiMainForm : Form
	{
		public delegate void BackgroundThreadBegin();
		public delegate void BackgroundThreadEnd(bool result, string message, string title);
		public delegate void BackgroundThreadEndWithoutMessage(bool result, string message);
		private delegate bool CreatePortalLoginDelegate(string serialNumber);
		private delegate void ShowSplashDelegate(EventHandler e, string[] messages);

		private static EaiMainForm _instance;

		private string[] _args;
		private EaiDesktopManager _desktopManager;
		private MenuStrip _menu = new MenuStrip();
		private ToolStripMenuItem _menuFichier = new ToolStripMenuItem();
		private ToolStripMenuItem _menuOutils = new ToolStripMenuItem();
		private ToolStripMenuItem _menuDebug = new ToolStripMenuItem("Debug");
		private ToolStripMenuItem _itemToutActualiser = new ToolStripMenuItem();
		private ToolStripMenuItem _itemActualiserList = new ToolStripMenuItem();
		private ToolStripMenuItem _itemArchive = new ToolStripMenuItem();
		private ToolStripMenuItem _itemUnarchive = new ToolStripMenuItem();
		private ToolStripMenuItem _itemImportBackup = new ToolStripMenuItem();
		private ToolStripMenuItem _itemRestore = new ToolStripMenuItem();
		private ToolStripMenuItem _itemSelectAll = new ToolStripMenuItem();
		private ToolStripMenuItem _itemCustomize = new ToolStripMenuItem();
		private ToolStripMenuItem _itemDefaultView = new ToolStripMenuItem();
		private ToolStripMenuItem _itemFieldChooser = new ToolStripMenuItem();
		private bool _archiveBarEnabled;
		private ToolStripMenuItem _itemQuit = new ToolStripMenuItem();
		private ToolStrip _toolBar = new ToolStrip();
		private StatusStrip _status = new StatusStrip();
		private ToolStripStatusLabel _statusText = new ToolStripStatusLabel();
		private ToolStripStatusLabel _archiveText = new ToolStripStatusLabel();
		private SplitContainer _split = new SplitContainer();
		private TreeView _groupBar = new TreeView();
		private TreeView _tvHead = new TreeView();
		private TreeView _tvArchive = new TreeView();
		private Panel _pageArea = new Panel();
		private Label _pageTitle = new Label();
		private List<TreeNode> _groups = new List<TreeNode>();
		private TreeNode _headGroup;
		private List<EaiProcessPage> _pages = new List<EaiProcessPage>();
		private Dictionary<EaiProcessPage, UICommand[][]> _pageCommands = new Dictionary<EaiProcessPage, UICommand[][]>();
		private Control _currentPage;
		private bool _selecting;
		private int _backgroundThreads;
		private bool _allowedToClose = true;
		private VisualStyleManager _visualStyleManager = new VisualStyleManager();

		private UICommand _printBarItem = new UICommand("Print", EaiShellDesktopBaseStrings.PrintText);
		private UICommand _printBisBarItem = new UICommand("PrintBis", EaiShellDesktopBaseStrings.PrintBisText);
		private UICommand _deleteBarItem = new UICommand("Delete", EaiShellDesktopBaseStrings.DeleteText);
		private UICommand _barIE = new UICommand("IE", EaiShellDesktopBaseStrings.BrowserText);
		private UICommand _barJournal = new UICommand("Journal", EaiShellDesktopBaseStrings.JournalText);
		private UICommand _barContratDsij = new UICommand("ContratDsij", EaiShellDesktopBaseStrings.ContratDsijText);

		public EaiMainForm(string[] args)
		{
			_instance = this;
			_args = args;
			Text = ServiceCapabilities.Instance.FullApplicationName;
			Size = new Size(1024, 720);
			StartPosition = FormStartPosition.CenterScreen;

			_menuFichier.Text = EaiShellDesktopBaseStrings.MenuFichierText;
			_menuOutils.Text = EaiShellDesktopBaseStrings.MenuOutilsText;
			_itemToutActualiser.Text = EaiShellDesktopBaseStrings.RefreshAllText;
			_itemToutActualiser.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.UpdateAllDeclarationFromWeek(false); };
			// Once the window is up, the page the start shows refreshes the declarations left not final (its start's refresh).
			Shown += delegate { if (CurrentProcessPage != null) CurrentProcessPage.UpdateAllDeclarationFromWeek(true); };
			_itemActualiserList.Text = EaiShellDesktopBaseStrings.RefreshText;
			_itemActualiserList.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.RefreshList(); };
			_itemArchive.Text = EaiShellDesktopBaseStrings.ArchiveText;
			_itemArchive.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.ArchiveItems(); };
			_itemUnarchive.Text = EaiShellDesktopBaseStrings.UnarchiveText;
			_itemUnarchive.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.DesarchiveItems(); };
			_itemImportBackup.Text = EaiShellDesktopBaseStrings.ImportBackupText;
			_itemImportBackup.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.ImportBackup(); };
			_itemRestore.Text = EaiShellDesktopBaseStrings.RestoreText;
			_itemRestore.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.RestoreSave(); };
			_itemSelectAll.Text = EaiShellDesktopBaseStrings.SelectAllText;
			_itemSelectAll.ShortcutKeys = Keys.Control | Keys.A;
			_itemSelectAll.Click += delegate { if (CurrentPage is EaiGridPage) ((EaiGridPage)CurrentPage).SelectAll(); };
			_itemCustomize.Text = EaiShellDesktopBaseStrings.ApparenceTitle + "...";
			_itemCustomize.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.CustomizePage(); };
			_itemDefaultView.Text = EaiShellDesktopBaseStrings.DefaultViewText;
			_itemDefaultView.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.RestoreDefaultView(); RefreshAllPages(); };
			_itemFieldChooser.Text = EaiShellDesktopBaseStrings.FieldChooserTitle + "...";
			_itemFieldChooser.Click += delegate { if (CurrentProcessPage != null) CurrentProcessPage.ShowFieldChooser(); };
			_menuFichier.DropDownOpening += delegate { _buildMenus(); };
			_menuOutils.DropDownOpening += delegate { _buildMenus(); };
			_itemQuit.Text = EaiShellDesktopBaseStrings.QuitText;
			_itemQuit.Click += delegate { Close(); };
			_menu.Items.AddRange(new ToolStripItem[] { _menuFichier, _menuOutils });
			// The debug menu, under a debugger: the page's debug commands.
			foreach (EnumDebugCommand key in Enum.GetValues(typeof(EnumDebugCommand)))
			{
				EnumDebugCommand k = key;
				_menuDebug.DropDownItems.Add(k.ToString(), null, delegate { if (CurrentProcessPage != null) CurrentProcessPage.DebugCommand(k); });
			}
			if (VallaraCore.IsDebug)
				_menu.Items.Add(_menuDebug);
			_buildMenus();

			_printBarItem.Click += delegate { if (CurrentPage is EaiGridPage) ((EaiGridPage)CurrentPage).Print(); };
			_printBisBarItem.Click += delegate { if (CurrentPage is EaiGridPage) ((EaiGridPage)CurrentPage).PrintPreview(); };
			_deleteBarItem.Click += delegate { if (CurrentPage is EaiGridPage) ((EaiGridPage)CurrentPage).Delete(); };
			_barIE.Click += delegate { _desktopManager.InvokeActivatePage(StandardPageEnum.Navigator); };
			_barContratDsij.Click += delegate { _desktopManager.InvokeActivatePage(StandardPageEnum.DsijNavigator); };
			_barJournal.Click += delegate { _showJournal(); };
			foreach (UICommand command in new UICommand[] { _printBarItem, _printBisBarItem, _deleteBarItem, _barIE, _barJournal, _barContratDsij })
				_addBarButton(command);

			_groupBar.Dock = DockStyle.Fill;
			_groupBar.HideSelection = false;
			_groupBar.AfterSelect += _groupBarAfterSelect;
			_tvHead.Dock = DockStyle.Bottom;
			_tvHead.Height = 150;
			_tvHead.HideSelection = false;
			_tvArchive.Dock = DockStyle.Bottom;
			_tvArchive.Height = 120;
			_tvArchive.HideSelection = false;
			_tvArchive.ContextMenuStrip = new ContextMenuStrip();
			_tvArchive.ContextMenuStrip.Items.Add(EaiShellDesktopBaseStrings.DeleteText, null, delegate { _deleteSaveFolder(); });
			_tvArchive.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { if (e.Button == MouseButtons.Right) _tvArchive.SelectedNode = e.Node; };
			_tvArchive.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Delete) _deleteSaveFolder(); };
			_split.Dock = DockStyle.Fill;
			_split.FixedPanel = FixedPanel.Panel1;
			_split.Panel1.Controls.Add(_groupBar);
			_split.Panel1.Controls.Add(_tvHead);
			_split.Panel1.Controls.Add(_tvArchive);
			_pageTitle.Dock = DockStyle.Top;
			_pageTitle.Height = 24;
			_pageTitle.Font = new Font(Font, FontStyle.Bold);
			_pageTitle.TextAlign = ContentAlignment.MiddleLeft;
			_pageTitle.ImageAlign = ContentAlignment.MiddleRight;
			_pageArea.Dock = DockStyle.Fill;
			_split.Panel2.Controls.Add(_pageArea);
			_split.Panel2.Controls.Add(_pageTitle);
			_status.Items.AddRange(new ToolStripItem[] { _statusText, _archiveText });

			Controls.Add(_split);
			Controls.Add(_toolBar);
			Controls.Add(_menu);
			Controls.Add(_status);
			MainMenuStrip = _menu;
		}

		/// <summary>The main window of the program.</summary>
		public static EaiMainForm Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Opens the main window: the cache database, then the services of the install folder, and
		/// runs it until it is closed. An error of a command of the window is shown, and the window goes on.
		/// With EBICS orders on its command line while a program already serves the agents, hands
		/// them to that program through the agents and ends, without a window.
		/// </summary>
		public static void RunApplication(string[] args)
		{
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { VallaraErrorDialog.ShowException(e.Exception); };
			List<string> orders = _orders(args);
			if (orders.Count > 0 && Eai.Shell.Adaptor.EaiAdaptorManager.AgentsAnswer())
			{
				_byCommandLine(orders);
				return;
			}
			using (EaiMainForm form = new EaiMainForm(args))
			{
				form.Initialize();
				Application.Run(form);
			}
		}

		/// <summary>
		/// Opens the cache database (its tables are made when missing), then makes and registers
		/// the services found by the service loader in the install folder, then serves the agents.
		/// </summary>
		public void Initialize()
		{
			// The services' pages post work to the window (BeginInvoke): its handle is made first
			IntPtr handle = Handle;
			// The first use of the main manager opens the cache database
			Eai.Shell.Model.Main.IEaiMainManager mainManager = EaiCacheContainer.MainManager;
			_desktopManager = new EaiDesktopManager(this);
			EaiServiceLoader loader = new EaiServiceLoader();
			loader.Initialize();
			_desktopManager.LoadServices(loader);
			EaiShellUtilityAdaptorAgent.Register();
			_groupBar.ExpandAll();
			// An EBICS order of the command line (/A_ service name, /S_ session, /T_ service type,
			// /F_ file) goes through the agents now served, off the window's thread.
			List<string> orders = _orders(_args);
			if (orders.Count > 0)
				new System.Threading.Thread(delegate() { _byCommandLine(orders); }) { IsBackground = true }.Start();
		}

		private static List<string> _orders(string[] args)
		{
			List<string> orders = new List<string>();
			foreach (string arg in args ?? new string[0])
				if (arg.StartsWith("/A_") || arg.StartsWith("/S_") || arg.StartsWith("/T_") || arg.StartsWith("/F_"))
					orders.Add(arg);
			return orders;
		}

		private static void _byCommandLine(List<string> orders)
		{
			foreach (string order in orders)
			{
				try
				{
					ServiceCapabilities.Instance.ByCommandLine(order);
				}
				catch (Exception ex)
				{
					VallaraLog.Exception(ex);
					MethodInvoker alert = delegate { VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, order + "\n" + ex.GetBaseException().Message); };
					if (_instance == null) alert(); else _instance.BeginInvoke(alert);
				}
			}
		}

		public EaiDesktopManager DesktopManager
		{
			get { return _desktopManager; }
		}

		public VisualStyleManager VisualStyleManager
		{
			get { return _visualStyleManager; }
		}

		#region Bars and menus
		public UICommand PrintBarItem { get { return _printBarItem; } }
		public UICommand PrintBisBarItem { get { return _printBisBarItem; } }
		public UICommand DeleteBarItem { get { return _deleteBarItem; } }
		public UICommand BarIE { get { return _barIE; } }
		public UICommand BarJournal { get { return _barJournal; } }
		public UICommand BarContratDsij { get { return _barContratDsij; } }

		public bool ItemToutActualiser
		{
			get { return _itemToutActualiser.Enabled; }
			set { _itemToutActualiser.Enabled = value; }
		}

		public bool ItemActualiserList
		{
			get { return _itemActualiserList.Enabled; }
			set { _itemActualiserList.Enabled = value; }
		}

		/// <summary>Whether the page's selection may be archived now; the page must also allow archiving.</summary>
		public bool BarItemArchiveEnabled
		{
			get { return _archiveBarEnabled; }
			set { _archiveBarEnabled = value; _itemArchive.Enabled = value && CurrentProcessPage != null && CurrentProcessPage.ArchiveEnabled(); }
		}

		/// <summary>A viewer user only looks at the declarations.</summary>
		public bool TypeUserViewer { get; set; }

		private void _addBarButton(UICommand command)
		{
			ToolStripButton button = new ToolStripButton(command.Text);
			button.Click += delegate { command.PerformClick(); };
			command.StateChanged += delegate
			{
				button.Enabled = command.IsEnabled;
				button.Visible = command.IsVisible;
			};
			_toolBar.Items.Add(button);
		}

		/// <summary>
		/// The File and Tools menus, made again each time they open: the current page's commands
		/// (asked once of each page), then the shell's, as the page allows them.
		/// </summary>
		private void _buildMenus()
		{
			_menuFichier.DropDownItems.Clear();
			_menuOutils.DropDownItems.Clear();
			EaiProcessPage page = CurrentProcessPage;
			if (page != null)
			{
				UICommand[][] commands = _pageCommands[page];
				_addCommands(_menuFichier, commands[0]);
				_addCommands(_menuOutils, commands[1]);
				if (_menuFichier.DropDownItems.Count > 0)
					_menuFichier.DropDownItems.Add(new ToolStripSeparator());
				_menuFichier.DropDownItems.AddRange(new ToolStripItem[] { _itemImportBackup, _itemRestore, new ToolStripSeparator() });
				_itemRestore.Enabled = page.RestoreEnabled();
				_itemSelectAll.Enabled = page.SelectAllElementsEnabled() && page is EaiGridPage;
				_itemUnarchive.Visible = page.ArchiveEnabled();
				_itemArchive.Visible = page.ArchiveEnabled();
				_itemCustomize.Enabled = page.CustomizePageEnabled();
				_itemDefaultView.Enabled = page.CustomizePageEnabled();
				_itemFieldChooser.Enabled = page.FieldChooserEnabled();
				if (_menuOutils.DropDownItems.Count > 0)
					_menuOutils.DropDownItems.Add(new ToolStripSeparator());
				_menuOutils.DropDownItems.AddRange(new ToolStripItem[] { _itemCustomize, _itemDefaultView, _itemFieldChooser });
				for (int i = 0; i < page.CountConfigurationPage; i++)
				{
					Form configuration = page.GetConfigurationPage(i) as Form;
					if (configuration != null)
						_menuOutils.DropDownItems.Add(configuration.Text, null, delegate { configuration.ShowDialog(this); });
				}
			}
			_menuFichier.DropDownItems.AddRange(new ToolStripItem[] { _itemToutActualiser, _itemActualiserList, _itemSelectAll, _itemArchive, _itemUnarchive, new ToolStripSeparator(), _itemQuit });
		}

		private static void _addCommands(ToolStripMenuItem menu, UICommand[] commands)
		{
			foreach (UICommand command in commands)
			{
				if (command == null || !command.IsVisible)
					continue;
				if (command.CommandType == CommandType.Separator)
				{
					menu.DropDownItems.Add(new ToolStripSeparator());
					continue;
				}
				UICommand c = command;
				ToolStripMenuItem item = new ToolStripMenuItem(c.Text);
				item.Enabled = c.IsEnabled;
				item.Click += delegate { c.PerformClick(); };
				menu.DropDownItems.Add(item);
			}
		}

		public void ShowArchiveText(string folder)
		{
			_archiveText.Text = folder ?? "";
		}
		#endregion

		#region Group bar
		/// <summary>Adds a group (at the position, or last); returns its tag.</summary>
		public int AddGroup(string text, int position)
		{
			TreeNode node = new TreeNode(text);
			_groups.Add(node);
			if (position >= 0 && position <= _groupBar.Nodes.Count)
				_groupBar.Nodes.Insert(position, node);
			else
				_groupBar.Nodes.Add(node);
			return _groups.Count - 1;
		}

		/// <summary>Texts of the groups of the group bar, in their order.</summary>
		public string[] Groups
		{
			get
			{
				string[] texts = new string[_groupBar.Nodes.Count];
				for (int i = 0; i < texts.Length; i++)
					texts[i] = _groupBar.Nodes[i].Text;
				return texts;
			}
		}

		public void SelectGroup(int tag)
		{
			_groups[tag].Expand();
			_select(_groups[tag]);
		}

		public void AddGroupItem(EaiGroupViewItemInfo info, EaiGroupViewItemInfo parent)
		{
			TreeNode node = new TreeNode(info.Text);
			node.Tag = info;
			TreeNode parentNode = parent == null ? _groups[info.GroupTag] : _findNode(_groupBar.Nodes, parent);
			(parentNode ?? _groups[info.GroupTag]).Nodes.Add(node);
		}

		public void SelectGroupItem(EaiGroupViewItemInfo info)
		{
			TreeNode node = _findNode(_groupBar.Nodes, info);
			if (node != null)
				_select(node);
		}

		/// <summary>Name of the group of the selected item.</summary>
		public string CurrentPanelName
		{
			get
			{
				TreeNode node = _groupBar.SelectedNode;
				while (node != null && node.Parent != null)
					node = node.Parent;
				return node == null ? null : node.Text;
			}
		}

		/// <summary>The named group's item whose tag is named type (or null), its group opened; the page shown stays, its callers fill the type tree.</summary>
		public TreeNode SelectGroupPanel(string panelName, string type)
		{
			foreach (TreeNode group in _groups)
			{
				if (group.Text != panelName)
					continue;
				TreeNode node = _findNodeByTagName(group.Nodes, type);
				if (node != null)
					group.Expand();
				return node;
			}
			return null;
		}

		/// <summary>Shows the page of the named group's item whose tag is named type, and selects the type's node of the type tree.</summary>
		public void SelectItemTreeByType(string panelName, string type)
		{
			TreeNode item = SelectGroupPanel(panelName, type);
			if (item != null)
				_groupBarAfterSelect(_groupBar, new TreeViewEventArgs(item));
			foreach (TreeNode node in _tvHead.Nodes)
			{
				EaiTagObject tag = node.Tag as EaiTagObject;
				if (tag != null && Convert.ToString(tag.Value) == type)
				{
					_tvHead.SelectedNode = node;
					break;
				}
			}
		}

		public void RefreshGroupBar()
		{
			_groupBar.Refresh();
		}

		private void _select(TreeNode node)
		{
			_selecting = true;
			try { _groupBar.SelectedNode = node; }
			finally { _selecting = false; }
		}

		private void _groupBarAfterSelect(object sender, TreeViewEventArgs e)
		{
			if (_selecting || _desktopManager == null)
				return;
			EaiGroupViewItemInfo info = e.Node.Tag as EaiGroupViewItemInfo;
			if (info != null)
				_desktopManager.ActivatePage(info);
		}

		private static TreeNode _findNode(TreeNodeCollection nodes, object tag)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Tag == tag)
					return node;
				TreeNode found = _findNode(node.Nodes, tag);
				if (found != null)
					return found;
			}
			return null;
		}

		private static TreeNode _findNodeByTagName(TreeNodeCollection nodes, string type)
		{
			foreach (TreeNode node in nodes)
			{
				EaiGroupViewItemInfo info = node.Tag as EaiGroupViewItemInfo;
				if (info != null && info.Tag != null && info.Tag.ToString() == type)
					return node;
				TreeNode found = _findNodeByTagName(node.Nodes, type);
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion

		#region Type tree
		/// <summary>
		/// The type tree shows the items of the group of the page shown (sub-items below their
		/// item), each tagged with the item's tag.
		/// </summary>
		private void _fillHeadTree(EaiGroupViewItemInfo shown)
		{
			TreeNode group = _groups[shown.GroupTag];
			if (_headGroup != group)
			{
				_headGroup = group;
				_tvHead.BeginUpdate();
				_tvHead.Nodes.Clear();
				_addHeadNodes(_tvHead.Nodes, group.Nodes);
				_tvHead.EndUpdate();
			}
			foreach (TreeNode node in _allNodes(_tvHead.Nodes))
				if (node.Tag is EaiTagObject && object.Equals(((EaiTagObject)node.Tag).Value, shown.Tag))
					_tvHead.SelectedNode = node;
		}

		private static void _addHeadNodes(TreeNodeCollection target, TreeNodeCollection items)
		{
			foreach (TreeNode item in items)
			{
				EaiGroupViewItemInfo info = item.Tag as EaiGroupViewItemInfo;
				if (info == null)
					continue;
				TreeNode node = target.Add(info.Text);
				node.Tag = new EaiTagObject(info.Tag is Enum ? TagTypeEnum.DeclarationType : TagTypeEnum.Other, info.Tag);
				_addHeadNodes(node.Nodes, item.Nodes);
			}
		}

		private static IEnumerable<TreeNode> _allNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node;
				foreach (TreeNode child in _allNodes(node.Nodes))
					yield return child;
			}
		}

		/// <summary>Adds (once) a node of that text to the type tree, under the node of parentText when given.</summary>
		public void AddTreeNodeStandard(string text)
		{
			AddTreeNodeStandard(text, null);
		}

		public void AddTreeNodeStandard(string text, string parentText)
		{
			TreeNodeCollection nodes = _tvHead.Nodes;
			if (parentText != null)
			{
				TreeNode parent = _findNodeByText(_tvHead.Nodes, parentText);
				if (parent == null)
					parent = _tvHead.Nodes.Add(parentText);
				nodes = parent.Nodes;
			}
			if (_findNodeByText(nodes, text) == null)
				nodes.Add(text);
		}

		/// <summary>Removes the type tree's node of that text that AddTreeNodeStandard added; a page removes its type's node itself.</summary>
		public void DetruitNoeudDansTableau(string text)
		{
			TreeNode node = _findNodeByText(_tvHead.Nodes, text);
			if (node != null && node.Tag == null)
				node.Remove();
		}

		private static TreeNode _findNodeByText(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == text)
					return node;
				TreeNode found = _findNodeByText(node.Nodes, text);
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion

		#region Pages
		public Control CurrentPage
		{
			get { return _currentPage; }
		}

		private EaiProcessPage CurrentProcessPage
		{
			get { return _currentPage as EaiProcessPage; }
		}

		/// <summary>A page is given the type and folder trees once.</summary>
		public void RegisterPage(EaiProcessPage page)
		{
			if (_pages.Contains(page))
				return;
			_pages.Add(page);
			_pageCommands[page] = new UICommand[][] { page.GetMenuFichierCommands(), page.GetMenuOutilsCommands() };
			page.RegisterTreeViewEvent(_tvHead, _tvArchive);
		}

		/// <summary>Shows the page of a group item, the type tree showing the items of its group.</summary>
		public void ShowPage(EaiGroupViewItemInfo info)
		{
			_fillHeadTree(info);
			ShowPage(info.Control, info.Tag, info.Text);
			SelectGroupItem(info);
		}

		/// <summary>Shows the page in the page area, with the item's tag, and refreshes it; the page shown saves its layout first (items of one page share it).</summary>
		public void ShowPage(Control page, object tag, string title)
		{
			if (page == null)
				return;
			if (_currentPage is EaiProcessPage)
				((EaiProcessPage)_currentPage).SaveConfiguration();
			page.Tag = tag;
			if (_currentPage != page)
			{
				if (_currentPage != null)
					_currentPage.Visible = false;
				page.Dock = DockStyle.Fill;
				if (page.Parent != _pageArea)
					_pageArea.Controls.Add(page);
				_currentPage = page;
				page.Visible = true;
				page.BringToFront();
			}
			EaiProcessPage processPage = page as EaiProcessPage;
			ShowPageTitle(processPage != null && processPage.TextTitle.Length > 0 ? processPage.TextTitle : title);
			_pageTitle.Image = processPage != null ? processPage.ImageRessource : null;
			if (processPage != null)
			{
				Text = processPage.ApplicationTitle;
				processPage.RefreshDisplay();
			}
			_buildMenus();
		}

		public void ShowPageTitle(string title)
		{
			_pageTitle.Text = title;
		}

		/// <summary>Refreshes the page shown.</summary>
		public void RefreshAllPages()
		{
			if (CurrentProcessPage != null)
				CurrentProcessPage.RefreshDisplay();
		}
		#endregion

		#region Background work
		public Delegate BackgroundThreadBeginDelegate
		{
			get { return new BackgroundThreadBegin(_backgroundThreadBegin); }
		}

		public Delegate BackgroundThreadEndDelegate
		{
			get { return new BackgroundThreadEnd(_backgroundThreadEnd); }
		}

		public Delegate BackgroundThreadEndWithoutMessageDelegate
		{
			get { return new BackgroundThreadEndWithoutMessage(_backgroundThreadEndWithoutMessage); }
		}

		public Delegate BackgroundThreadRefreshAllEndDelegate
		{
			get { return new BackgroundThreadEnd(_backgroundThreadRefreshAllEnd); }
		}

		/// <summary>Background work started: the window may not close until it ends.</summary>
		private void _backgroundThreadBegin()
		{
			_backgroundThreads++;
			_statusText.Text = EaiShellDesktopBaseStrings.WorkInProgressText;
			AllowedApplicationToClose(false, true);
		}

		/// <summary>Background work ended; a failure's message is shown.</summary>
		private void _backgroundThreadEnd(bool result, string message, string title)
		{
			_backgroundThreadEndWithoutMessage(result, message);
			if (!string.IsNullOrEmpty(message))
			{
				if (result)
					VallaraAlert.Information(title, message);
				else
					VallaraAlert.Error(title, message);
			}
		}

		private void _backgroundThreadEndWithoutMessage(bool result, string message)
		{
			if (_backgroundThreads > 0)
				_backgroundThreads--;
			if (_backgroundThreads == 0)
			{
				_statusText.Text = "";
				AllowedApplicationToClose(true, true);
			}
		}

		/// <summary>
		/// A refresh of all declarations or of a declaration's status ended (its own work); only a failure's message is
		/// shown. The status follow-up raises it without a message once for all the sends it followed: their work has ended.
		/// </summary>
		private void _backgroundThreadRefreshAllEnd(bool result, string message, string title)
		{
			if (message == null)
				_backgroundThreads = 0;
			_backgroundThreadEndWithoutMessage(result, message);
			if (!result && !string.IsNullOrEmpty(message))
				VallaraAlert.Error(title, message);
		}

		/// <summary>While not allowed, closing the window asks the user first.</summary>
		public void AllowedApplicationToClose(bool allowed, bool fromService)
		{
			_allowedToClose = allowed;
		}
		#endregion

		#region Portal login and notifications
		/// <summary>
		/// Asks the user the portal login (for the serial number's product) and saves it; false
		/// when the user gives none (no login or no password).
		/// </summary>
		public bool CreatePortalLogin(string serialNumber)
		{
			if (InvokeRequired)
				return (bool)Invoke(new CreatePortalLoginDelegate(CreatePortalLogin), new object[] { serialNumber });
			IEaiSharedManager sharedManager = EaiCacheContainer.MainManager.SharedManager;
			EaiLogin login = sharedManager.GetAuthorizationPortalLogin();
			using (EaiConnexionDialog dialog = new EaiConnexionDialog(login == null ? null : login.Login, null, serialNumber, false, true, false))
			{
				if (dialog.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dialog.SagePortalLoginName) || string.IsNullOrEmpty(dialog.SagePortalPassword))
					return false;
				sharedManager.CreatePortalLogin(ServiceCapabilities.Instance.AuthorizationPortalName, dialog.SagePortalLoginName, dialog.SagePortalPassword, dialog.KeepPassword);
				return true;
			}
		}

		/// <summary>Shows the non-empty messages in a notification window that closes by itself.</summary>
		public void ShowSplash(EventHandler e, string[] messages)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ShowSplashDelegate(ShowSplash), new object[] { e, messages });
				return;
			}
			List<string> lines = new List<string>();
			foreach (string m in messages)
				if (!string.IsNullOrEmpty(m))
					lines.Add(m);
			if (lines.Count == 0)
				return;
			Form splash = new Form();
			splash.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			splash.ShowInTaskbar = false;
			splash.TopMost = true;
			splash.StartPosition = FormStartPosition.Manual;
			splash.Size = new Size(320, 40 + 18 * lines.Count);
			Rectangle area = Screen.FromControl(this).WorkingArea;
			splash.Location = new Point(area.Right - splash.Width, area.Bottom - splash.Height);
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.Text = string.Join(Environment.NewLine, lines.ToArray());
			if (e != null)
				label.Click += e;
			splash.Controls.Add(label);
			Timer timer = new Timer();
			timer.Interval = 5000;
			timer.Tick += delegate { timer.Dispose(); splash.Close(); };
			splash.Show(this);
			timer.Start();
		}
		#endregion

		/// <summary>The group bar keeps its width when the window is resized.</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_split.SplitterDistance = 240;
		}

		#region Tool bar
		/// <summary>The journal: the program's events (date, severity, service, item, description).</summary>
		private void _showJournal()
		{
			System.Text.StringBuilder journal = new System.Text.StringBuilder();
			foreach (EaiEventLog e in EaiCacheContainer.MainManager.SharedManager.GetAllEventLogs())
				journal.AppendLine(e.CreationDate + " " + e.CreationTime + "  " + e.Severity + "  " + e.Service + "  " + e.ItemIdentification + "  " + e.Description);
			VallaraAlert.Information(EaiShellDesktopBaseStrings.JournalText, journal.ToString());
		}

		/// <summary>A folder of the saved-information tree (not the tree's root) deleted by the page, with its declarations.</summary>
		private void _deleteSaveFolder()
		{
			TreeNode node = _tvArchive.SelectedNode;
			if (node != null && node.Parent != null && CurrentProcessPage != null && CurrentProcessPage.DeleteDossierInfoSave(node))
				node.Remove();
		}
		#endregion

		#region Closing
		/// <summary>
		/// Before the window closes the pages end their work (a busy page waits for it); the user is
		/// asked when work is going on, when a page can't close without a message, or when a page has
		/// elements to save.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				bool working = !_allowedToClose, toSave = false;
				foreach (EaiProcessPage page in _pages)
				{
					working |= page.IsBusy() || !page.CanCloseWithoutMessage();
					toSave |= page.IsElementToSave();
				}
				if ((working || toSave) && MessageBox.Show(this, toSave ? EaiShellDesktopBaseStrings.CloseWithElementsToSaveText : EaiShellDesktopBaseStrings.CloseWhileWorkingText, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}
			}
			foreach (EaiProcessPage page in _pages)
			{
				page.SaveConfiguration();
				page.ClosePage();
				page.SaveBeforeEnd();
				page.CloseApplication();
			}
			base.OnFormClosing(e);
		}

		/// <summary>The services are let go, and the threads they left running are stopped.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (_desktopManager != null)
			{
				foreach (EaiDesktopService service in _desktopManager.Services)
					if (service is IDisposable)
						((IDisposable)service).Dispose();
				EaiCacheContainer.MainManager.SharedManager.FreeThreadToKill();
			}
			base.OnFormClosed(e);
		}
		#endregion
	}
}
