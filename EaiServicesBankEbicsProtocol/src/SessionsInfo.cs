/*
 * Wraps an array of SessionInfo as one serializable, COM-visible object. The setter stores the
 * array reference as given, and it is null until assigned.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de SessionsInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("FC596241-E8B5-45b5-B5F1-2EB92823DDB7")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SessionsInfo
	{
		private SessionInfo[] _tabSession;
		public SessionsInfo()
		{
		}
		public SessionInfo[] TabSession
		{
			get
			{
				return _tabSession;
			}
			set
			{
				_tabSession=value;
			}
		}
	}
}
