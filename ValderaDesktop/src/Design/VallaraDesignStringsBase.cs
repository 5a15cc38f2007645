/*
 * Gives typed access to the designer texts embedded in this assembly: one ResourceManager, built
 * on first use from the class's full name, looks each text up by its key in the current UI
 * culture.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// Strongly-typed resource class for strings: the texts are in VallaraDesignStringsBase.resx.
	/// </summary>
	[DebuggerNonUserCode]
	public class VallaraDesignStringsBase
	{
		private static ResourceManager _resourceManager;

		protected internal VallaraDesignStringsBase()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(_resourceManager, null))
				{
					_resourceManager = new ResourceManager("Valdera.Desktop.Design.VallaraDesignStringsBase", typeof(VallaraDesignStringsBase).Assembly);
				}
				return _resourceManager;
			}
		}
		/// <summary>
		/// Null when the resources hold no NullEnum entry.
		/// </summary>
		public static string NullEnum { get { return ResourceManager.GetString("NullEnum"); } }
	}
}
