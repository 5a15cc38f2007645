/*
 * Holds the open-file dialog settings that an IVallaraFileEditorProperties grid returns for one
 * property. Any setting left null keeps VallaraFileEditor's default for it.
 */
using Valdera.Kernel.Security;

namespace Valdera.Desktop.Design
{
	public sealed class VallaraFileEditorProperties
	{
		private string _initialDirectory;
		private string _filter;
		private string _defaultExt;

		/// <summary>
		/// Initializes a new instance of the VallaraFileEditorProperties class.
		/// </summary>
		public VallaraFileEditorProperties()
		{
		}

		public string InitialDirectory
		{
			get { return _initialDirectory; }
			set { _initialDirectory = value; }
		}

		public string Filter
		{
			get { return _filter; }
			set { _filter = value; }
		}

		public string DefaultExt
		{
			get { return _defaultExt; }
			set { _defaultExt = value; }
		}
	}
}
