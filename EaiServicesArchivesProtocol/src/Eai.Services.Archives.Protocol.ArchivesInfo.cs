/*
 * Holds one archive record as a serializable data object that COM clients can also use. It groups
 * source and target names, a status with its label, a comment, a period and a tax debtor. Every
 * property simply reads or writes its field with no checks, so null and any string pass through
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.Archives.Protocol
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("490148d4-ECC4-A860-9455-F4CC90B47D77")]
	[Serializable]
	public class ArchivesInfo
	{
		private string _commentaire;
		private string _sourceData;
		private string _statusLabel;
		private string _sourceArchive;
		private string _targetArchive;
		private string _targetTOC;
		/// <summary>
		/// Defaults to ReceivedByPilote, because that member has value zero and is the only one
		/// declared.
		/// </summary>
		private ArchivesInfoState _status;
		/// <summary>
		/// Period and TaxDebtorInfo stay null until set, so callers must assign them before reading
		/// their members.
		/// </summary>
		private PeriodArchive _period;
		private TaxDebtorInfoArchive _taxDebtorInfo;

		public TaxDebtorInfoArchive TaxDebtorInfo
		{
			get { return _taxDebtorInfo; }
			set { _taxDebtorInfo = value; }
		}

		public PeriodArchive Period
		{
			get { return _period; }
			set { _period = value; }
		}

		public String Commentaire
		{
			get { return _commentaire; }
			set { _commentaire = value; }
		}

		public String SourceData
		{
			get { return _sourceData; }
			set { _sourceData = value; }
		}

		public String StatusLabel
		{
			get { return _statusLabel; }
			set { _statusLabel = value; }
		}

		public String SourceArchive
		{
			get { return _sourceArchive; }
			set { _sourceArchive = value; }
		}

		public String TargetArchive
		{
			get { return _targetArchive; }
			set { _targetArchive = value; }
		}

		public String TargetTOC
		{
			get { return _targetTOC; }
			set { _targetTOC = value; }
		}

		public ArchivesInfoState Status
		{
			get { return _status; }
			set { _status = value; }
		}
	}
}
