/*
 * Defines the byte-backed outcome of rendering one element, marked like the other enums with a
 * string SQL type and an attached text per member.
 */
namespace Valdaza.Kernel.Core.Render {
    using System.Web;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Xml;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdera.Kernel.Meta;
    using System.Web.UI.WebControls;
    using System.Web.UI;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.CoreInterface;
    using Valdaza.Kernel.Core.Resource;
    using Sage.Shared.Core;



    [EnumSqlType(typeof(string))]
    public enum ValdazaRenderResult : byte
    {
        /// <summary>
        /// Values start at 1, so the default value 0 is none of Ok, Failed or IgnoreChild.
        /// </summary>
        [EnumMemberSqlValue("Ok")]
        Ok = 1,

        [EnumMemberSqlValue("Failed")]
        Failed = 2,

        /// <summary>
        /// Equivalent to the HighLighter Returning false.
        /// </summary>
        [EnumMemberSqlValue("IgnoreChild")]
        IgnoreChild = 3,
    }
}
