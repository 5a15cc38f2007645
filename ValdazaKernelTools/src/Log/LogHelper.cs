using System.Text;

namespace Valdaza.Kernel.Tools.Log
{
	/// <summary>
	/// Builds an indented text report: each line starts with the current indent, which grows by
	/// a fixed number of spaces on IncIndent.
	/// </summary>
	public class LogHelper
	{
		private readonly StringBuilder _buffer = new StringBuilder();
		private readonly int _indentSize;
		private int _level;
		private bool _lineStart = true;

		public LogHelper(int indentSize)
		{
			_indentSize = indentSize;
		}

		public void IncIndent()
		{
			_level++;
		}

		public void DecIndent()
		{
			if (_level > 0)
				_level--;
		}

		public void Append(string text)
		{
			if (_lineStart)
			{
				_buffer.Append(' ', _level * _indentSize);
				_lineStart = false;
			}
			_buffer.Append(text);
		}

		/// <summary>
		/// Appends the text padded with spaces to width characters (a label column).
		/// </summary>
		public void Append(int width, string text)
		{
			Append((text ?? "").PadRight(width));
		}

		public void AppendLn(string text)
		{
			Append(text);
			NewLine();
		}

		public void NewLine()
		{
			_buffer.Append("\r\n");
			_lineStart = true;
		}

		public override string ToString()
		{
			return _buffer.ToString();
		}
	}
}
