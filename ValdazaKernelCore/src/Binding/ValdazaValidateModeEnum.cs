namespace Valdaza.Kernel.Core.Binding
{
    /// <summary>
    /// Persisted as the string values shown; these strings, not the member names, are the stored
    /// form, e.g. Popup is "valdaza-popup".
    /// </summary>
    [Sage.Shared.Core.EnumSqlTypeAttribute(typeof(string))]
    public enum ValdazaValidateModeEnum : byte
    {
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("none")]
        None = 1,
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("inline")]
        Inline = 2,
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("messagebox")]
        MessageBox = 3,
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("tooltipAuto")]
        TooltipAuto = 4,
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("tooltipManu")]
        TooltipManu = 5,
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("tooltipForce")]
        TooltipForce = 6,
        /// <summary>
        /// The stored text differs from the member name, so renaming must keep "valdaza-popup".
        /// </summary>
        [Sage.Shared.Core.EnumMemberSqlValueAttribute("valdaza-popup")]
        Popup = 7,
    }
}
