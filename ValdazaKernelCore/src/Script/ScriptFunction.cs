/*
 * Collects a script function's body piece by piece and names it. FullName is computed on each
 * access, so it follows the device's current prefix.
 */
using System.Text;

using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Script
{
	public class ScriptFunction
	{
		private string _name;
		private string _parameters;
		private StringBuilder _contents;
		private ScriptDevice _device;
		private FileEntry _source;
		private bool _containsHeader;


		public ScriptFunction(string name)
		{
			_name = name;
		}

		public string Name => _name;


		public string Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}

		public string Contents
		{
			get
			{
				if (_contents == null) return "";
				return _contents.ToString();
			}
			set
			{
				// Empty contents read back as "". Setting Contents clears the builder and then
				// appends the new value through AppendContents.
				_contents = null;
				AppendContents(value);
			}
		}


		public FileEntry Source
		{
			get { return _source; }
			set { _source = value; }
		}


		public ScriptDevice Device
		{
			get { return _device; }
			set { _device = value; }
		}



		public static string GetCommonName(string name)
		{
			return RenderStrings.BROWSER + "_" + name;
		}


		public bool ContainsHeader => _containsHeader;


		public string FullName
		{
			get
			{
				if (_device != null) return _device.FunctionPrefix + _name;
				return GetCommonName(_name);
			}
		}


		public void AppendContents(string buffer)
		{
			if (_contents == null) _contents = new StringBuilder();
			_contents.Append(buffer);
			// Only the appended piece is checked, so the header flag is set when any piece begins
			// with RenderStrings.FUNCTION. A null buffer throws here.
			if (buffer.StartsWith(RenderStrings.FUNCTION)) _containsHeader = true;
		}
	}
}
