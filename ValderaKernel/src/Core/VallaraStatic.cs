using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Base of the kernel classes that only hold static helpers and a nested Domain for a CLR
    /// value type (VallaraReal, VallaraCSharpObject …).
    /// </summary>
    [Serializable]
    public abstract class VallaraStatic : VallaraObject
    {
        protected VallaraStatic()
        {
        }
    }
}
