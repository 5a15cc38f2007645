/*
 * Logon types and logon providers as uint enums with fixed, non-contiguous values, so each member
 * is defined by its number rather than its position.
 */
using Valdera.Kernel;
using System.Security.Principal;

namespace Valdera.Kernel.Security
{
	public enum WinLogonType : 	uint{
		Interactive 		= 2,
		Network 			= 3,
		Batch 				= 4,
		Service 			= 5,
		NetworkCleartext 	= 8,
		NewCredentials 		= 9,
	}	

	public enum WinLogonProvider : uint{
		Default 			= 0,
		WinNT35 			= 1,
		WinNT40 			= 2,
		WinNT50 			= 3,
	}
}
