namespace Valdaza.Kernel.Core.Server
{
	using Valdaza.Kernel.Core.Core;

	/// <exclude />
	public sealed class ServerStrings
	{
	}
}
