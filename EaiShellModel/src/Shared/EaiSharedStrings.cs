namespace Eai.Shell.Model.Shared
{
    /// <summary>
    /// Application resources class
    /// </summary>
    public sealed class EaiSharedStrings : EaiSharedBaseStrings {}
}
