/*
 * Error display modes, stored in SQL as the strings given on each member rather than as their byte
 * values.
 */
namespace Valdaza.Kernel.Core.Binding
{
    [Sage.Shared.Core.EnumSqlTypeAttribute(typeof(string))]
    public enum ValdazaErrorModeEnum : byte
    {
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("Default")]
        Default = 1,
        
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("GlobalForm")]
        GlobalForm = 2,

        [Sage.Shared.Core.EnumMemberSqlValueAttribute("Global")]
        Global = 3,
    }

}
