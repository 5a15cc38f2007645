/*
 * Exposes one constant string, Uri, for the utility adaptor agent.
 */
using System;

namespace Eai.Shell.Model
{
	public static class IEaiShellAdaptorAgentRegistration
	{
		static public readonly String Uri = "EaiShellUtilityAdaptorAgent";
	}
}
