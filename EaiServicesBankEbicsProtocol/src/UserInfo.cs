/*
 * A serializable, COM-visible type with no members, so it carries no data of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de UserInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("A5ADB523-58C1-43bf-949C-D87209EAACB0")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class UserInfo
	{
		public UserInfo()
		{
		}
	}
}
