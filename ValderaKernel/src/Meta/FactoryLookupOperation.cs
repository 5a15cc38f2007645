namespace Valdera.Kernel.DB
{
	/// <summary>
	/// Lookup operators of an index lookup; the values are those of
	/// VallaraBaseObject.PositionEnum.Operator (Equal = First).
	/// </summary>
	public static class FactoryLookupOperation
	{
		public const int First = 1;
		public const int Less = 3;
		public const int LessOrEqual = 4;
		public const int Greater = 5;
		public const int GreaterOrEqual = 6;
	}
}
