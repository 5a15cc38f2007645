using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace Valdera.Kernel.Security
{
	/// <summary>
	/// Logs on Windows accounts with a given logon type and returns their principal.
	/// </summary>
	public sealed class VallaraWinLoginHelper
	{
		/// <summary>
		/// Windows SECURITY_IMPERSONATION_LEVEL value for SecurityImpersonation, giving a duplicate
		/// that WindowsIdentity can wrap.
		/// </summary>
		private const int SecurityImpersonation = 2;

		[DllImport("advapi32.dll", SetLastError=true)]
		private static extern bool LogonUser(
			string principal,
			string authority,
			string password,
			WinLogonType WinLogonType,
			WinLogonProvider WinLogonProvider,
			ref IntPtr token);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool DuplicateToken(
			IntPtr ExistingTokenHandle, 
			int SECURITY_IMPERSONATION_LEVEL, 
			ref IntPtr DuplicateTokenHandle
		);

		/// <summary>Logs on the provided user with the given logon type</summary>
		/// <param name="domainName">The domain of the account to log on. Can be null if the account is local (not domain)</param>
		/// <param name="userName">The name of the account to log on</param>
		/// <param name="pw">The password of the account to log on</param>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public static bool TryLogonAs(string domainName, string userName, string pw, WinLogonType WinLogonType)
		{
			// Any failure, whether a thrown rejection or a null principal, yields false instead of
			// an exception.
			try
			{
				WindowsPrincipal principal = LogonAs(domainName, userName, pw, WinLogonType);
				if(principal == null)
					return false;

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>Logs on the provided user with the given logon type</summary>
		/// <param name="domainName">The domain of the account to log on. Can be null if the account is local (not domain)</param>
		/// <param name="userName">The name of the account to log on</param>
		/// <param name="pw">The password of the account to log on</param>
		/// <param name="principal">The principal of the logged on account</param>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public static bool TryLogonAs(string domainName, string userName, string pw, WinLogonType WinLogonType, out WindowsPrincipal principal)
		{
			// On every failure path principal is set to null before false is returned, so callers
			// need not reset it.
			try
			{
				WindowsPrincipal _p = LogonAs(domainName, userName, pw, WinLogonType);
				if(_p == null)
				{
					principal = null;
					return false;
				}

				principal = _p;
				return true;
			}
			catch
			{
				principal = null;
				return false;
			}
		}

		/// <summary>Logs on the provided user with the given logon type</summary>
		/// <param name="domainName">The domain of the account to log on. Can be null if the account is local (not domain)</param>
		/// <param name="userName">The name of the account to log on</param>
		/// <param name="pw">The password of the account to log on</param>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public static WindowsPrincipal LogonAs(string domainName, string userName, string pw, WinLogonType WinLogonType)
		{
			IntPtr pExistingTokenHandle = System.IntPtr.Zero;
			IntPtr pDuplicateTokenHandle = System.IntPtr.Zero;
			try
			{
				// logonuser call
				bool retVal = LogonUser(userName,
					domainName,
					pw,
					WinLogonType,
					WinLogonProvider.Default,
					ref pExistingTokenHandle);

				// error checking
				int iError;
				if(retVal == false)
				{
					// Every LogonUser failure is raised as Win32 error 5, whatever Windows
					// reported.
					iError = 5; // INSUFFICIENT_ACCESS
					throw new Win32Exception(iError);
				}

				// converting handle to User identity 
				retVal = DuplicateToken(pExistingTokenHandle, SecurityImpersonation, ref pDuplicateTokenHandle);
				// A failed duplication returns null rather than throwing; TryLogonAs treats both
				// outcomes as false.
				if(retVal == false) 
					return null;  

				// WindowsIdentity keeps its own duplicate of the token, so both handles can still
				// be closed in finally.
				WindowsIdentity wind = new WindowsIdentity(pDuplicateTokenHandle, "t", WindowsAccountType.Normal, true);
				WindowsPrincipal winp = new WindowsPrincipal(wind);

				// returning principal object containing user credentials.
				return winp;
			}
			finally
			{
				// Both handles are closed on every path, including the throw and the null return.
				if (pExistingTokenHandle != IntPtr.Zero)
					CloseHandle(pExistingTokenHandle); 
				if (pDuplicateTokenHandle != IntPtr.Zero)
					CloseHandle(pDuplicateTokenHandle);
			}
		}
	}
}
