/*
 * Sealed subclass of the core string resources that only adds a public constructor.
 */
namespace Valdaza.Kernel.Core.CoreStrings
{
    public sealed class ValdazaCoreStrings : ValdazaCoreStringsBase
    {
        public ValdazaCoreStrings()
        {
            
        }
    }
}
