/*
 * Declares an empty serializable attribute with no data or behaviour.
 */
using System;






namespace Valdera.Kernel.Diagnostics
{
    [Serializable()]
    public class PrinoraPerfMonitorAttribute : Attribute
    {
        public PrinoraPerfMonitorAttribute()
        {
        }
    }
}
