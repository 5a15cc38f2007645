using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Base of the kernel's value classes (dates, enums, keys …). Values are equal by Equals:
    /// == and != on two VallaraValue go through Equals, and null equals only null.
    /// </summary>
    [Serializable]
    public abstract class VallaraValue : VallaraObject
    {
        public static bool operator ==(VallaraValue v1, VallaraValue v2)
        {
            if (object.ReferenceEquals(v1, v2))
                return true;
            if (object.ReferenceEquals(v1, null) || object.ReferenceEquals(v2, null))
                return false;
            return v1.Equals(v2);
        }

        public static bool operator !=(VallaraValue v1, VallaraValue v2)
        {
            return !(v1 == v2);
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
