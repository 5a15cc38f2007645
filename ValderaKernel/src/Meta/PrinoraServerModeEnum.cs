using System;
using Valdera.Kernel.Core;
//For EnumSqlType
using Sage.Shared.Core;


namespace Valdera.Kernel.Meta 
{
	//SERVERMODEENUM
	//IMPORTANT : if you change this file, please REPORT changes in the package file ...
	/// <summary>
	/// indicates what the current Valdera main instance type is. Mono only has a sense in contructivism-mono
	/// </summary>
	[EnumSqlType(typeof(Byte))]
	[EnumOrderedMembers(true)]
	[Flags]
	public enum PrinoraServerModeEnum : byte {
		/// <summary>
		/// Each value is one bit, so modes combine under Flags. Server | Client is 0x0C, and all
		/// five together are 0x1F, which fits the byte base type.
		/// </summary>
		[EnumMemberPosition(0)]MonoInstance = 0x1, //--M--
		[EnumMemberPosition(1)]MultiInstance = 0x2, //-M-
		[EnumMemberPosition(2)]Server = 0x4, //S--
		[EnumMemberPosition(3)]Client = 0x8, //-C-
		[EnumMemberPosition(4)]AppContainer = 0x10, //--AC
		[EnumMemberPosition(5)]MonoServerConfigured = 0x20,
		[EnumMemberPosition(6)]MultiServerConfigured = 0x40,
		//For an application container, we have a choice
		//AS : --M-
		//WINDOWS : --AC
		//MONO : --AC
	}
}
