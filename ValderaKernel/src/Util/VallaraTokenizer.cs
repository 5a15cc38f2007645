namespace Valdera.Kernel.Core
{
	using System;

	/// <summary>
	/// Splits a string at any of the delimiter characters, skipping empty tokens. Used like an
	/// enumerator: CurrentToken is null before the first MoveNext and after the last token.
	/// </summary>
	public sealed class VallaraTokenizer
	{
		private readonly string[] _tokens;
		private int _index = -1;

		public VallaraTokenizer(string s, string delimiters)
		{
			_tokens = s.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		}

		public bool MoveNext()
		{
			if (_index < _tokens.Length)
				_index++;
			return _index < _tokens.Length;
		}

		public string CurrentToken
		{
			get { return _index >= 0 && _index < _tokens.Length ? _tokens[_index] : null; }
		}
	}
}
