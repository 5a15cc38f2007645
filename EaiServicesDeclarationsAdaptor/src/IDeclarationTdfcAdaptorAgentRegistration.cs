/*
 * Holds the remoting URI for the TDFC agent, distinct from the main agent's; the private
 * constructor blocks instances.
 */
namespace Eai.Services.Declarations.Adaptor
{
    public sealed class IDeclarationTdfcAdaptorAgentRegistration
    {
        private IDeclarationTdfcAdaptorAgentRegistration()
        {
        }

        public readonly static string Uri = "DeclarationTdfcAdaptorAgent";
    }
}
