namespace Valdaza.Kernel.Core.Variable {
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
	
	/// <summary>
	/// Summary description for ValdazaVariableMode.
	/// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaVariableScopeEnum : byte // ScopeDomain ValdazaShared
    {
        /// <summary>
        /// Session is 0, so default(ValdazaVariableScopeEnum) is Session. IVariableContext.InitVar
        /// takes a nullable so that "no scope" stays apart from Session.
        /// </summary>
        [EnumMemberSqlValue("session")]
        Session = 0,

        [EnumMemberSqlValue("page")]
        Page = 1,

        [EnumMemberSqlValue("global")]
        Global = 2,

        [EnumMemberSqlValue("cookie")]
        Cookie = 3,

        [EnumMemberSqlValue("thread")]
        Thread = 4,
    }
}
