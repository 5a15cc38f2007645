using System;
using System.Collections.Generic;

namespace PluginViewer.SEPA
{
	/// <summary>Data of a SEPA file's group header.</summary>
	public class BkESepaHeader
	{
		public string DateCreate { get; set; }
	}

	/// <summary>One transaction of a payment block.</summary>
	public class BkESepaPaymentTransaction
	{
		public string Amount { get; set; }
		public string Currency { get; set; }
		public string CreditorName { get; set; }
		public string CreditorAccount { get; set; }
		public string Ref { get; set; }
		public string RefTrade { get; set; }
		public string Info { get; set; }
	}

	/// <summary>One payment block: the debtor, the execution date and its transactions.</summary>
	public class BkESepaPaymentInfo
	{
		private List<BkESepaPaymentTransaction> _transactions = new List<BkESepaPaymentTransaction>();

		public string DatePref { get; set; }
		public string DebtorName { get; set; }
		public string DebtorAccount { get; set; }
		public IList<BkESepaPaymentTransaction> Transactions { get { return _transactions.AsReadOnly(); } }

		public BkESepaPaymentTransaction AddTransactions()
		{
			BkESepaPaymentTransaction tr = new BkESepaPaymentTransaction();
			_transactions.Add(tr);
			return tr;
		}
	}

	/// <summary>
	/// One report row of a SEPA file: its block number, its group (Header, Body, Footer) and its
	/// fields.
	/// </summary>
	public class BkESepaLine
	{
		private BkESepaFile _parentFile;

		public BkESepaLine(int block, string typeName, BkESepaFile file)
		{
			Block = block;
			TypeName = typeName;
			_parentFile = file;
		}

		public int Block { get; private set; }
		public string TypeName { get; private set; }
		public string Champ1 { get; set; }
		public string Champ2 { get; set; }
		public string Champ3 { get; set; }
		public string Champ4 { get; set; }
		public string Champ5 { get; set; }
		public string Champ6 { get; set; }
		public string Champ7 { get; set; }
		public string Champ8 { get; set; }
	}

	/// <summary>
	/// A SEPA file read for its report: either payment blocks (credit transfers, turned into rows
	/// by GetLines) or rows written directly (direct debits, status reports).
	/// </summary>
	public class BkESepaFile
	{
		private BkESepaHeader _header = new BkESepaHeader();
		private List<BkESepaPaymentInfo> _infos = new List<BkESepaPaymentInfo>();
		private List<BkESepaLine> _lines = new List<BkESepaLine>();

		public string Banque { get; set; }
		public string Service { get; set; }
		public string FileName { get; set; }
		public int NbBlocks { get; set; }
		public BkESepaHeader Header { get { return _header; } }
		public List<BkESepaLine> Lines { get { return _lines; } }

		public BkESepaPaymentInfo AddInfo()
		{
			BkESepaPaymentInfo info = new BkESepaPaymentInfo();
			_infos.Add(info);
			return info;
		}

		/// <summary>
		/// One block per payment block: a Header row (execution date, debtor, account, file date),
		/// a Body row per transaction (creditor, account, information, amount, currency,
		/// references) and a Footer row (total of the amounts, number of transactions).
		/// </summary>
		public List<BkESepaLine> GetLines()
		{
			List<BkESepaLine> result = new List<BkESepaLine>();
			for (int i = 0; i < _infos.Count; i++)
			{
				BkESepaPaymentInfo info = _infos[i];
				BkESepaLine header = new BkESepaLine(i, "Header", this);
				header.Champ1 = info.DatePref;
				header.Champ2 = info.DebtorName;
				header.Champ3 = info.DebtorAccount;
				header.Champ4 = _header.DateCreate;
				result.Add(header);

				decimal total = 0;
				foreach (BkESepaPaymentTransaction tr in info.Transactions)
				{
					BkESepaLine body = new BkESepaLine(i, "Body", this);
					body.Champ1 = tr.CreditorName;
					body.Champ2 = tr.CreditorAccount;
					body.Champ3 = tr.Info;
					body.Champ4 = tr.Amount;
					body.Champ5 = tr.Currency;
					body.Champ6 = tr.Ref;
					body.Champ7 = tr.RefTrade;
					result.Add(body);
					total += decimal.Parse(tr.Amount);
				}

				BkESepaLine footer = new BkESepaLine(i, "Footer", this);
				footer.Champ1 = total.ToString("0.00");
				footer.Champ2 = info.Transactions.Count.ToString();
				result.Add(footer);
			}
			return result;
		}
	}
}
