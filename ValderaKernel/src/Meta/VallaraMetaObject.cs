namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base class for metadata objects.
    /// </summary>
    public abstract class VallaraMetaObject
    {
        /// <summary>
        /// Only subclasses can be created; there is no state.
        /// </summary>
        protected VallaraMetaObject()
        {

        }
    }
}
