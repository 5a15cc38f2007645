/*
 * Defines the abstract "Shell" world at version "1". Its constructor registers two enum domains
 * and two imported packages, then turns on auto-created sub-objects and scope mode. A static
 * Instance slot holds one world, and only subclasses can set it, through the protected setter.
 * Subclasses also supply the main and shared manager models. Every string type domain here refers
 * to the same default string domain object. A separate static class holds the proxy port, host
 * name and service name used to reach the remote service.
 */
#region Imports

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using static Valdera.Kernel.Meta.PrinoraBaseMainManager;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Security;
using Valdera.Kernel.Domains;

using Sage.Common.Tools.Configuration;
using Eai.Shell.Model.Shared;

#endregion


namespace Eai.Shell.Model.Main {
	public abstract class EaiModel : VallaraBaseWorld {

		/// <summary>
		/// Shared by every subclass, and null until a subclass assigns Instance.
		/// </summary>
		private static EaiModel _instance;

		protected EaiModel(): base("Shell", "1") {
			AddDomain(Valdera.Kernel.Domains.VallaraCSharpEnum.Domain.MakeDomain(typeof(EaiEventLogSeverityEnum), false));
			AddDomain(Valdera.Kernel.Domains.VallaraCSharpEnum.Domain.MakeDomain(typeof(EaiXslTransformTransformTypeEnum), false));
			AddImportedPackage("Eai.Shell.Model.Main");
			AddImportedPackage("Eai.Shell.Model.Shared");
			AutoCreateSubObjects = true;
			UseScopeMode = true;
		}

		#region Properties

		public static EaiModel Instance {
			get {
				// Returns null until a subclass has set the world, and a later assignment replaces
				// the earlier one.
				return _instance;
			}
			protected set {
				_instance = value;
			}
		}

		/// <summary>
		/// Each concrete world supplies both manager models; nothing in this class stores them.
		/// </summary>
		public abstract EaiMainManagerModel MainManagerModel {get;}
		public abstract Eai.Shell.Model.Shared.EaiSharedManagerModel SharedModel {get;}

		/// <summary>
		/// All these type domains are the same VallaraString.DefaultDomain object. Lengths and
		/// comparison modes are set per property in each model, e.g. SBMId allows 64 characters.
		/// </summary>
		public static readonly VallaraDomain SBMIdTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain DescriptionTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain CodeEventTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain ServiceNameTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain LoginTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain PasswordTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain SeedTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain EMailTypeDomain = VallaraString.DefaultDomain;

		public static readonly VallaraDomain SettingValueTypeDomain = VallaraString.DefaultDomain;

		#endregion
	}

	/// <summary>
	/// Port and host are read through SctConfiguration, with 8102 and "localhost" passed as
	/// defaults. Because they are static readonly fields, each is read once when the class is first
	/// used, so later configuration changes are not seen.
	/// </summary>
	public static class EaiRemoteServiceRegistration {

		/// <summary>
		/// Gets the Sage portal default port
		/// </summary>
		public static readonly int DefaultPort =
			SctConfiguration.GetIntValue("Proxy.Server.Port", 8102);

		/// <summary>
		/// Gets the Sage portal Host Name
		/// </summary>
		public static readonly string HostName =
			SctConfiguration.GetStringValue("Proxy.Server.Hostname", "localhost");

		/// <summary>
		/// Gets the Sage portal Service Name
		/// </summary>
		public static readonly string ServiceName =
			"Eai.Shell";
	}
}
