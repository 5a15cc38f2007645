namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Positions of the status icons in the declarations grid's small image list (_iconsGridSmall,
	/// the same order as in EdiDeclarationPage._computeImageIndex and the addressee status dialog):
	/// 0 none, 1 sent (flux_envoye), 3 waiting (attente), 4 and 9 accepted (flux_accepte), 5 refused
	/// (flux_refuse), 10 blue-orange; the user's choices (flag6.ico, flag7.ico) the list's slots 6 and 7.
	/// </summary>
	internal static class EdiDesktopReferencesBase
	{
		public const int DeclarationWhiteFlagIndex = 0;
		public const int DeclarationSageDeskLoginIndex = 1;
		public const int DeclarationFinalReportSubmittedFlagIndex = 9;
		public const int DeclarationCompositeStatusWithActionIcon = 3;
		public const int DeclarationFinalStatusWithActionIcon = 4;
		public const int DeclarationErrorFlagIndex = 5;
		public const int DeclarationBearFlagIndex = 10;
		public const int DeclarationStopByUserFlagIndex = 6;
		public const int DeclarationUserChoiceFlagIndex = 7;
		public const int DeclarationNoSendFlagIndex = 7;
	}
}
