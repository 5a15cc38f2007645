/*
 * Internal concrete subclass of DeclarationAdaptorStringsBase with only a parameterless
 * constructor.
 */
namespace Eai.Services.Declarations.Adaptor
{
    internal sealed class DeclarationAdaptorStrings : DeclarationAdaptorStringsBase
    {
        public DeclarationAdaptorStrings()
        {
        }
    }
}
