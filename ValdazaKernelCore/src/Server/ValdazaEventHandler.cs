namespace Valdaza.Kernel.Core.Server {
	using System.Web;
	using Valdera.Kernel.Collections;
	using Valdaza.Kernel.Core.Operation;
    using Valdaza.Kernel.Core.CoreEnums;
    using System.ComponentModel.Design;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Security;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Connector;
    using Valdaza.Kernel.Core.Render;
    using Sage.Shared.Core;
	
	/// <summary>
	/// Summary description for MasterEvent.
	/// </summary>
    public interface ValdazaEventHandler
    {
        /// <summary>
        /// Runs before the session object exists, so only the key is available. StartNewSession
        /// follows with the built session.
        /// </summary>
        void PreStartNewSession(ValdazaSite site, string sessionKey);
        void StartNewSession(ValdazaSite site, ValdazaSession session, string sessionKey);
        void EndSession(ValdazaSite site, ValdazaSession session, string sessionKey);

        /// <summary>
        /// Update the locale, first let the Handler manage it does not work we do it
        /// </summary>
        void UpdateLocale(ValdazaSite valdazaSite, ValdazaSession session, string language, string languageCountry);

        void UpdateValdazaSessionParameters(ValdazaSession session);
        /// <summary>
        /// Site lifecycle hooks. The param is untyped, so each implementation must cast it to
        /// whatever its caller passes.
        /// </summary>
        void StartValdazaSite(object param);
        void EndInitValdazaSite(object param);
        void EndSiteUpdate(object param);
        void BeforeDispatchAction();

        /// <summary>
        /// BeginRender and EndRender bracket one render on the same RenderingContext.
        /// </summary>
        void BeginRender(ValdazaSite site, RenderingContext ctx);
        void EndRender(ValdazaSite site, RenderingContext ctx);
        /// <summary>
        /// Returns the action context to use, which may be actionCtx itself or a replacement.
        /// Callers should use the returned value.
        /// </summary>
        ValdazaSubSessionActionContext UpdateDefaultSubSessionActionContext(ValdazaSession session,
                                                                        ProgCompileContext compileCtx, ProgEvalContext evalCtx,
                                                                        ValdazaSubSessionActionContext actionCtx,
                                                                        ValdazaConnector connector);

        /// <summary>
        /// For handler specific management.
        /// To call a verb : just call it like, me.CallLocalMethod("MyVerbName")
        /// </summary>
        void DoVerb(DesignerVerb verb);

        /// <summary>
        /// Loade a external file, it is currently only used by Web Service Definition Language file.
        /// The dependant file manage to load the file with the right protocol.
        /// </summary>
        string LoadExternalFile(string filePath);

        /// <summary>
        /// The returned bool is the handler's answer to the warning.
        /// </summary>
        bool Warning(string title, string message);
        /// <summary>
        /// Two overloads of GetStandardUrlFor: one builds a URL from its parts, the other rewrites
        /// a URL that already exists.
        /// </summary>
        string GetSimplifyUrlFor(string action, VallaraArrayList param, string pThis);
        string GetStandardUrlFor(string sitePart, string action, VallaraArrayList param, string pThis, string queryString);
        string GetStandardUrlFor(string inputUrl);
    }

    /// <summary>
    /// The param is untyped, and its meaning is set by each caller.
    /// </summary>
    public interface ValdazaNotify
    {
        void NotifyChange(object param);
    }

    public interface ValdazaSessionObject
    {
        /// <summary>
        /// Key to identify this object 
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Invalidate the part of the session related to this object
        /// </summary>
        void InvalidateSession();
    }

    /// <summary>
    /// Define phase of an asynchronous call
    /// </summary>
    /// <remarks>
    /// Start phase is normal, content, end phase content end
    /// </remarks>
    [EnumSqlType(typeof(string))]
    public enum ValdazaSubSessionAsyncContextPhaseEnum : byte
    {
        /// <summary>
        /// Starting a sub-process and count how many sub-process we have and then refresh following substates
        /// e.g. "request.reference.subProcess.start"
        /// </summary>
        [EnumMemberSqlValue("Start")]
        Start = 1,

        /// <summary>
        /// Refreshing into a sub-process (SubRefresh mode)
        /// e.g. "request.reference.subProcess.refresh"
        /// </summary>
        [EnumMemberSqlValue("Refresh")]
        Refresh = 2,

        /// <summary>
        /// Content end (mode SubContentEnd)
        /// e.g. request.reference.subProcess.end
        /// </summary>
        [EnumMemberSqlValue("End")]
        End = 3,
    }
}
