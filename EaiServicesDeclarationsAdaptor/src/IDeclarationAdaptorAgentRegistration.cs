/*
 * Holds the remoting URI used to create the IDeclarationAdaptorAgent proxy; it cannot be
 * instantiated.
 */
namespace Eai.Services.Declarations.Adaptor
{
	public sealed class IDeclarationAdaptorAgentRegistration
	{
		private IDeclarationAdaptorAgentRegistration()
		{
		}

		public readonly static string Uri = "DeclarationAdaptorAgent";
	}
}
