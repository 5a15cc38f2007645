namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// The shell's agent the program serves over remoting at IEaiShellAdaptorAgentRegistration.Uri
	/// (registered once its other agents are), for the shell utility adaptor and the manager.
	/// </summary>
	public interface IEaiShellUtilityAdaptorAgent
	{
		void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo);
		/// <summary>Throws unless name is the user the program runs as</summary>
		void TestAlive(string name);
		/// <summary>Fetches the VAT form configuration from the portal; true when it was retrieved</summary>
		bool RetrieveFormTvaConfig();
	}
}
