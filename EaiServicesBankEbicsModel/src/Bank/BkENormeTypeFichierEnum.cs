/*
 * Lists file standards (CFONB, SEPA, SWIFT, EDIFACT and other), stored as a short with implicit
 * values 0 to 4 that match their positions.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
    using Sage.Shared.Core;

	[EnumOrderedMembersAttribute(true)]
	[EnumSqlType(typeof(short), ResourceManagerHolder=typeof(BkEBankBaseStrings))]
	public enum BkENormeTypeFichierEnum:short
	{
		[EnumMemberPositionAttribute(0)]
		CFONB,
		[EnumMemberPositionAttribute(1)]
		SEPA,
		[EnumMemberPositionAttribute(2)]
		SWIFT,
		[EnumMemberPositionAttribute(3)]
		EDIFACT,
		[EnumMemberPositionAttribute(4)]
		DIVERS
	}
}
