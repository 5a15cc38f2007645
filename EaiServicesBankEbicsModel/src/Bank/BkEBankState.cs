/*
 * Lists the initialisation states of a bank or signer through the INI, HIA and HPB exchanges, and
 * is stored as a short.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
    using Sage.Shared.Core;

	[EnumOrderedMembersAttribute(true)]
	[EnumSqlType(typeof(short), ResourceManagerHolder=typeof(BkEBankBaseStrings))]
	public enum BkEBankState:short
	{
		[EnumMemberPositionAttribute(0)]
		Unknow = 0,
		[EnumMemberPositionAttribute(1)]
		IniRequest = 1,
		/// <summary>
		/// The stored value and the display position differ: IniError is stored as 7 but shown
		/// third, so changing a number would change the meaning of rows already saved.
		/// </summary>
		[EnumMemberPositionAttribute(2)]
		IniError = 7,
		[EnumMemberPositionAttribute(3)]
		IniResponse = 2,
		[EnumMemberPositionAttribute(4)]
		HiaRequest = 3,
		[EnumMemberPositionAttribute(5)]
		HiaError = 8,
		[EnumMemberPositionAttribute(6)]
		HiaResponse = 4,
        [EnumMemberPositionAttribute(7)]
        HpbError = 9,
        [EnumMemberPositionAttribute(8)]
        HpbRequest = 5,
        [EnumMemberPositionAttribute(9)]
        HpbResponse = 6
	}
}
