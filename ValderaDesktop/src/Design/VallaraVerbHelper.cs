using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Site given to a verb source at design time: the property grid asks it for the menu
	/// command service and shows the source's verbs.
	/// </summary>
	public class VallaraVerbHelper : ISite, IMenuCommandService
	{
		private readonly IVallaraVerbSource _source;

		public VallaraVerbHelper(IVallaraVerbSource source)
		{
			_source = source;
		}

		public IComponent Component { get { return _source as IComponent; } }
		public IContainer Container { get { return null; } }
		public bool DesignMode { get { return true; } }
		public string Name { get { return null; } set { } }

		public object GetService(Type serviceType)
		{
			return serviceType == typeof(IMenuCommandService) ? this : null;
		}

		public DesignerVerbCollection Verbs { get { return _source.Verbs; } }

		public void AddCommand(MenuCommand command) { }
		public void AddVerb(DesignerVerb verb) { }
		public MenuCommand FindCommand(CommandID commandID) { return null; }
		public bool GlobalInvoke(CommandID commandID) { return false; }
		public void RemoveCommand(MenuCommand command) { }
		public void RemoveVerb(DesignerVerb verb) { }
		public void ShowContextMenu(CommandID menuID, int x, int y) { }
	}
}
