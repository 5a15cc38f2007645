/*
 * Lists the states of a transfer, stored as a short. Values are implicit, 0 to 7 in declaration
 * order, so inserting a member mid-list would shift the stored values.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
    using Sage.Shared.Core;

	[EnumOrderedMembersAttribute(true)]
	[EnumSqlType(typeof(short), ResourceManagerHolder=typeof(BkEBankBaseStrings))]
	public enum BkEEtatTransfert:short
	{
		[EnumMemberPositionAttribute(0)]
		AFaire,
		[EnumMemberPositionAttribute(1)]
		EnCours,
		[EnumMemberPositionAttribute(2)]
		Reprise,
		[EnumMemberPositionAttribute(3)]
		Erreur,
		[EnumMemberPositionAttribute(4)]
		Fini,
		[EnumMemberPositionAttribute(5)]
		Valider,
		[EnumMemberPositionAttribute(6)]
		Preparer,
		[EnumMemberPositionAttribute(7)]
		Signer
	}
}
