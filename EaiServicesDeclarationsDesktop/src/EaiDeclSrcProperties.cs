namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Names of the declaration and status detail properties that the grid data sources index
	/// their rows by (the property names of EdiDeclaration and EdiStatusDetail).
	/// </summary>
	internal static class EaiDeclSrcProperties
	{
		public const string SBMId = "SBMId";
		public const string DeclarationId = "DeclarationId";
		public const string TaxDebtorId = "TaxDebtorId";
		public const string RecipientId = "RecipientId";
		public const string FacilityId = "FacilityId";
		public const string PeriodBegin = "PeriodBegin";
		public const string PeriodEnd = "PeriodEnd";
		public const string StatusId = "StatusId";
	}
}
