namespace Valdera.Kernel.Core
{
    /// <summary>
    /// The type families of the domains (VallaraDomain.TypeCode). Domains of one family compare
    /// and combine in expressions: every integer width shares Int32, single and double share
    /// Single.
    /// </summary>
    public static class VallaraTypeCode
    {
        public const byte None = 0;
        public const byte Null = 1;
        public const byte Object = 2;
        public const byte String = 3;
        public const byte Char = 4;
        public const byte Boolean = 5;
        public const byte Int32 = 6;
        public const byte Single = 7;
        public const byte Decimal = 8;
        public const byte Binary = 9;
        public const byte Date = 10;
        public const byte Guid = 11;
        public const byte Time = 12;
        public const byte Timestamp = 13;
        public const byte Duration = 14;
        public const byte Oid = 15;
        public const byte Collection = 16;
        public const byte GlobalOid = 17;
        public const byte Xml = 18;
        public const byte Map = 19;
        public const byte Variant = 20;
        public const byte Memo = 21;
        public const byte Custom = 22;
    }
}
