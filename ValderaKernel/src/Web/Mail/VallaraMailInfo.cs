/*
 * Holds four address strings (from, to, cc, icc), set together through the constructor or one at a
 * time through properties, with no parsing or checking.
 */
namespace Valdera.Kernel.Web.Mail
{
	public class VallaraMailInfo
	{
		private string _from;
		private string _to;
		private string _cc;
		private string _icc;

		public VallaraMailInfo(string from, string to, string cc, string icc)
		{
			_from = from;
			_to = to;
			_cc = cc;
			_icc = icc;
		}

		public VallaraMailInfo()
		{
		}

		public string From
		{
			get { return _from; }
			set { _from = value; }
		}

		public string To
		{
			get { return _to; }
			set { _to = value; }
		}

		public string Cc
		{
			get { return _cc; }
			set { _cc = value; }
		}

		public string Icc
		{
			get { return _icc; }
			set { _icc = value; }
		}
	}
}
