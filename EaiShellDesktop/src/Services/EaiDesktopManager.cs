using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Valdera.Kernel.Core;
using Eai.Shell.Model.Services;
using Eai.Shell.Desktop.Main;

namespace Eai.Shell.Desktop.Services
{
	/// <summary>
	/// Holds the services of the main window and what they add to it: the groups and items of the
	/// group bar, and the pages that the items show.
	/// </summary>
	public class EaiDesktopManager
	{
		private delegate void ActivatePageDelegate(object id);

		private EaiMainForm _mainForm;
		private List<EaiDesktopService> _services = new List<EaiDesktopService>();
		private Dictionary<string, Control> _externalPages = new Dictionary<string, Control>();
		private List<EaiGroupViewItemInfo> _items = new List<EaiGroupViewItemInfo>();
		private int _supervisionTag = -1;

		public EaiDesktopManager(EaiMainForm mainForm)
		{
			_mainForm = mainForm;
		}

		public EaiMainForm MainForm
		{
			get { return _mainForm; }
		}

		public ICollection<EaiDesktopService> Services
		{
			get { return _services; }
		}

		/// <summary>
		/// Makes one of each desktop service of the loader's folder (each class derived from
		/// EaiDesktopService with a constructor taking the desktop manager), initializes it, then
		/// lets each register its user interface.
		/// </summary>
		public void LoadServices(EaiServiceLoader loader)
		{
			foreach (Type type in loader.FindTypes(typeof(EaiDesktopService)))
			{
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(EaiDesktopManager) }, null);
				if (ctor == null)
					continue;
				EaiDesktopService service = (EaiDesktopService)ctor.Invoke(new object[] { this });
				service.Initialize();
				_services.Add(service);
				VallaraLog.Info("SERVICE_LOAD", "desktop service " + service.Name + " " + service.Version + " loaded");
			}
			foreach (EaiDesktopService service in _services)
				service.RegisterUI();
		}

		/// <summary>Tag of the supervision group, made on first use.</summary>
		public int SupervisionTag
		{
			get
			{
				if (_supervisionTag == -1)
					_supervisionTag = AddGroupBarItem(new EaiGroupBarItemInfo(EaiShellDesktopBaseStrings.SupervisionTitle), false, -1);
				return _supervisionTag;
			}
		}

		/// <summary>Adds a group to the group bar (at the position, or last when negative); returns its tag.</summary>
		public int AddGroupBarItem(EaiGroupBarItemInfo item, bool active, int position)
		{
			int tag = _mainForm.AddGroup(item.Text, position);
			if (active)
				_mainForm.SelectGroup(tag);
			return tag;
		}

		/// <summary>Adds an item to its group; returns its id. The first active item's page is shown.</summary>
		public object AddGroupViewItem(EaiGroupViewItemInfo info, bool active)
		{
			_items.Add(info);
			_mainForm.AddGroupItem(info, null);
			_preparePage(info.Control);
			if (active)
				ActivatePage(info);
			return info;
		}

		public object AddSubGroupViewItem(EaiGroupViewItemInfo parent, EaiGroupViewItemInfo info, bool active)
		{
			_items.Add(info);
			_mainForm.AddGroupItem(info, parent);
			_preparePage(info.Control);
			if (active)
				ActivatePage(info);
			return info;
		}

		/// <summary>A page that no group item shows, activated by its key.</summary>
		public void RegisterExternalPage(string key, Control page)
		{
			_externalPages[key] = page;
			_preparePage(page);
		}

		private void _preparePage(Control page)
		{
			if (page is EaiProcessPage)
				_mainForm.RegisterPage((EaiProcessPage)page);
		}

		/// <summary>Shows the page of an item (its id), or an external page (its key).</summary>
		public void ActivatePage(object id)
		{
			if (id == null)
				return;
			EaiGroupViewItemInfo info = id as EaiGroupViewItemInfo;
			if (info != null)
			{
				_mainForm.ShowPage(info);
				return;
			}
			Control page;
			if (id is string && _externalPages.TryGetValue((string)id, out page))
				_mainForm.ShowPage(page, page.Tag, page is EaiProcessPage ? ((EaiProcessPage)page).TextTitle : page.Text);
		}

		/// <summary>Shows, on the window's thread, the page of the first item of that tag.</summary>
		public void InvokeActivatePage(object tag)
		{
			EaiGroupViewItemInfo info = _findItem(-1, tag);
			if (info == null)
				return;
			if (_mainForm.InvokeRequired)
				_mainForm.Invoke(new ActivatePageDelegate(ActivatePage), new object[] { info });
			else
				ActivatePage(info);
		}

		/// <summary>
		/// Selects the group and its item of that tag, then shows the result page (item of
		/// resultTag in resultGroupTag) for the item identified by condition.
		/// </summary>
		public void SelectGroupPageWithCondition(int groupTag, object itemTag, int resultGroupTag, StandardPageEnum resultTag, string condition)
		{
			EaiGroupViewItemInfo item = _findItem(groupTag, itemTag);
			if (item != null)
				_mainForm.SelectGroupItem(item);
			EaiGroupViewItemInfo result = _findItem(resultGroupTag, resultTag);
			if (result == null)
				return;
			if (result.Control is EaiProcessPage)
				((EaiProcessPage)result.Control).SelectEnregistrementIdentifiant(condition);
			ActivatePage(result);
		}

		private EaiGroupViewItemInfo _findItem(int groupTag, object tag)
		{
			foreach (EaiGroupViewItemInfo info in _items)
				if ((groupTag == -1 || info.GroupTag == groupTag) && object.Equals(info.Tag, tag))
					return info;
			return null;
		}
	}
}
