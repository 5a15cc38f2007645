/*
 * Gives typed access to the captions of the forms' message boxes, embedded in this assembly; each
 * property reads the entry whose key is its own name, in the current UI culture.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;

namespace Valdera.Desktop.Forms
{
	/// <summary>
	/// Strongly-typed resource class for strings: the texts are in VallaraFormsStringsBase.resx.
	/// </summary>
	[DebuggerNonUserCode]
	public class VallaraFormsStringsBase
	{
		private static ResourceManager _resourceManager;

		protected internal VallaraFormsStringsBase()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				// Built once and then shared by all five caption properties; if no resources exist
				// under this base name, every lookup throws MissingManifestResourceException.
				if (object.ReferenceEquals(_resourceManager, null))
				{
					_resourceManager = new ResourceManager("Valdera.Desktop.Forms.VallaraFormsStringsBase", typeof(VallaraFormsStringsBase).Assembly);
				}
				return _resourceManager;
			}
		}
		public static string CaptionError { get { return ResourceManager.GetString("CaptionError"); } }
		public static string FailureCaption { get { return ResourceManager.GetString("FailureCaption"); } }
		public static string FatalCaption { get { return ResourceManager.GetString("FatalCaption"); } }
		public static string NiyCaption { get { return ResourceManager.GetString("NiyCaption"); } }
		public static string SuccessCaption { get { return ResourceManager.GetString("SuccessCaption"); } }
	}
}
