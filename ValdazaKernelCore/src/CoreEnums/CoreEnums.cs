/*
 * Defines byte-backed enums for design-time display, action, alignment, expression, highlight,
 * image, index, orientation and vertical-alignment modes. Each type is marked with
 * EnumSqlType(string) and each member carries an EnumMemberSqlValue text, so every member has both
 * a hand-set number and an attached string. As byte, the numbers must stay within 0 to 255, and an
 * enum with no zero member has a default value that names no member.
 */
namespace Valdaza.Kernel.Core.CoreEnums
{
    using Valdera.Kernel.Expressions;
    using Valdaza.Kernel.Core.CoreInterface;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.State;
    using Valdaza.Kernel.Core.ResourceManager;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.Compiler;
    using Valdera.Kernel.Collections;
    using Valdaza.Kernel.Core.FileManager;
    using Valdera.Kernel.Meta;
    using Valdaza.Kernel.Core.Operation;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.Connector;
    using System.Security.Principal;
    using Valdaza.Kernel.Core.Variable;
    using System.Security.Authentication;
    using System.Xml.XPath;
    using Valdera.Kernel.Security;
    using Sage.Shared.Core;

    /// <summary>
    /// Numbering starts at 1 with no zero member, so an unassigned field of this type holds 0,
    /// which matches no member here.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum DesignTimeDisplayModeEnum : byte
    {
        [EnumMemberSqlValue("NoPreview")]
        NoPreview = 1,

        [EnumMemberSqlValue("PreviewFullScreen")]
        PreviewFullScreen = 2,

        [EnumMemberSqlValue("NoDisplay")]
        NoDisplay = 3,

        [EnumMemberSqlValue("Standard")]
        Standard = 4,
    }

    /// <summary>
    /// Numbering starts at 1, so default(ValdazaActionModeEnum) is not Default. Code that needs
    /// "unset" should use a nullable, as ValdazaActionSource.ActionMode does.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaActionModeEnum : byte
    {
        [EnumMemberSqlValue("Default")]
        Default = 1,

        [EnumMemberSqlValue("Validate")]
        Validate = 2,

        [EnumMemberSqlValue("SkipValidate")]
        SkipValidate = 3,

        [EnumMemberSqlValue("SkipSequenceCheck")]
        SkipSequenceCheck = 4,

        [EnumMemberSqlValue("SkipSequenceAndValidate")]
        SkipSequenceAndValidate = 5,

        [EnumMemberSqlValue("NavigateOnly")]
        NavigateOnly = 6,

        /// <summary>
        /// Designed to say we are not submitting any form. 
        /// </summary>
        [EnumMemberSqlValue("ResetForm")]
        ResetForm = 7
    }

    /// <summary>
    /// Any is 0, so it is this enum's default value. The attached texts are lowercase, unlike the
    /// member names; Center, for example, carries "center".
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaAlignEnum : byte // ValdazaAlignDomain
    {
        [EnumMemberSqlValue("any")]
        Any = 0,

        [EnumMemberSqlValue("left")]
        Left = 1,

        [EnumMemberSqlValue("center")]
        Center = 2,

        [EnumMemberSqlValue("right")]
        Right = 3,

        [EnumMemberSqlValue("justify")]
        Justify = 4
    }

    [EnumSqlType(typeof(string))]
    public enum ValdazaExpressionModeEnum : byte // ModeDomain
    {
        [EnumMemberSqlValue("None")]
        None = 1,

        /// <summary>
        /// The attached text "MayBe" differs in case from the member name Maybe, so code matching
        /// on the text must use "MayBe".
        /// </summary>
        [EnumMemberSqlValue("MayBe")]
        Maybe = 2,

        [EnumMemberSqlValue("Must")]
        Must = 3,

        [EnumMemberSqlValue("MaybeIgnoreValdazaProg")]
        MaybeIgnoreValdazaProg = 4,
    }

    [EnumSqlType(typeof(string))]
    public enum ValdazaHighlightMode : byte
    {
        [EnumMemberSqlValue("none")]
        None = 1,

        /// <summary>
        /// LineDash carries the single lowercase word "linedash", not the member name.
        /// </summary>
        [EnumMemberSqlValue("linedash")]
        LineDash = 2,

        [EnumMemberSqlValue("box")]
        Box = 3,
    }

    [EnumSqlType(typeof(string))]
    public enum ValdazaImageTypeEnum : byte
    {
        /// <summary>
        /// Standard
        /// </summary>
        [EnumMemberSqlValue("Standard")]
        Standard = 1,

        /// <summary>
        /// Star used in list
        /// </summary>
        [EnumMemberSqlValue("Star")]
        Star = 2,
    }

    /// <summary>
    /// None is 1 and Follow is 2, so the default value 0 is neither; ValdazaActionSource exposes
    /// this enum as a nullable for the unset case.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaIndexModeEnum : byte // ValdazaIndexModeDomain
    {
        [EnumMemberSqlValue("None")]
        None = 1,

        [EnumMemberSqlValue("Follow")]
        Follow = 2
    }

    [EnumSqlType(typeof(string))]
    public enum ValdazaOrientationEnum : byte
    {
        [EnumMemberSqlValue("portrait")]
        Portrait = 1,

        [EnumMemberSqlValue("landscape")]
        Landscape = 2
    }

    /// <summary>
    /// The attached texts are lowercase and sometimes hyphenated, such as "text-top" and
    /// "absmiddle", which cannot be member names, so for TextTop, TextBottom and AbsMiddle the name
    /// and text differ by more than case.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaVAlignEnum : byte // ValdazaAlignDomain
    {
        [EnumMemberSqlValue("inherit")]
        Inherit = 1, // Format renders as nothing: this is the default

        [EnumMemberSqlValue("baseline")]
        Baseline = 2,

        [EnumMemberSqlValue("sub")]
        Sub = 3,

        [EnumMemberSqlValue("super")]
        Super = 4,

        [EnumMemberSqlValue("top")]
        Top = 5,

        [EnumMemberSqlValue("middle")]
        Middle = 6,

        [EnumMemberSqlValue("bottom")]
        Bottom = 7,

        [EnumMemberSqlValue("absmiddle")]
        AbsMiddle = 8,

        [EnumMemberSqlValue("text-top")]
        TextTop = 9,

        [EnumMemberSqlValue("text-bottom")]
        TextBottom = 10
    }
}
