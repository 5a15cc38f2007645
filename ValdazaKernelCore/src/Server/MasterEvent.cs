namespace Valdaza.Kernel.Core.Server {
	using System.Web;
	using Valdera.Kernel.Meta;
	using Valdaza.Kernel.Core.Resource;
	using Valdaza.Kernel.Core.Operation;
	using Valdaza.Kernel.Core.CoreInterface;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Expressions;
	using Server=System.Web.HttpServerUtility;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Security;
    using Valdaza.Kernel.Tools;
    using System.Security.Authentication;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Connector;
    using Valdaza.Kernel.Core.FileManager;
    using System.Security;
    using Valdaza.Kernel.Core.State;
    using Valdaza.Kernel.Core.ResourceManager;
    using Valdaza.Kernel.Core.Render;
    using Sage.Shared.Core;

    /// <summary>
    /// The values are 1, 2 and 4, flag-style, yet the type has no [Flags] attribute. Combined
    /// values have no stored string.
    /// </summary>
    [EnumSqlType(typeof(string))]
    public enum ValdazaServerModeEnum : byte
    {
        [EnumMemberSqlValue("OneSite")]
        OneSite = 1,

        [EnumMemberSqlValue("MultiSite")]
        MultiSite = 2,

        [EnumMemberSqlValue("NoSite")]
        NoSite = 4
    }

    /// <summary>
    /// Summary description for MasterEvent.
    /// </summary>
    public interface MasterEventCB
    {
        /// <summary>
        /// Call back to register specific Valdaza Defered Domain 
        /// That is Domain that need Dictionary or Menu to be resolved for rebuilding
        /// Ane The Acessor During Runtime.
        /// </summary>
        void RegisterValdazaDomains(VallaraExpressionCompiler compiler);

        /// <summary>
        /// Register the site variables.
        /// </summary>
        /// <param name="site">supporting evaluation context</param>
        void RegisterValdazaVariables(ValdazaSite site);
    }
}
