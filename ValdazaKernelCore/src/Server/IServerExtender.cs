namespace Valdaza.Kernel.Core.Server
{
	using Valdaza.Kernel.Core.CoreInterface;

	/// <summary>
	/// Permet une extension du serveur
	/// </summary>
	public abstract class IServerExtender : IEngineExtender
	{
	}
}
