/*
 * Abstract world for the declaration models. A static constructor binds each named domain once.
 * All of them alias VallaraString.DefaultDomain except ExpandedDomain and IsExpandedTypeDomain,
 * which use the default and nullable boolean domains. The instance constructor registers four enum
 * domains, imports two packages and the EaiModel world, and turns on AutoCreateSubObjects and
 * UseScopeMode. A derived class supplies the main and declaration manager models and stores the
 * single instance through the protected Instance setter.
 */
using Valdera.Kernel.Domains;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

using Eai.Services.Declarations.Model.Declaration;

using Eai.Services.Declarations.Model.Main;

namespace Eai.Services.Declarations.Model.Main
{
	/// <summary>
	/// Summary description for EdiModel.
	/// </summary>
	public abstract class EdiModel : VallaraBaseWorld
	{
		#region Misc

		// Domains

			
		public static readonly VallaraDomain NameTypeDomain;
	
		/// <summary>
		/// These string domains all refer to the same VallaraString.DefaultDomain object, so none
		/// of them adds its own length limit. Lengths are set per property in the models instead.
		/// </summary>
		public static readonly VallaraDomain SBMIdTypeDomain;
	
		public static readonly VallaraDomain OrigineTypeDomain;
	
		public static readonly VallaraDomain DestinationTypeDomain;
	
		public static readonly VallaraDomain TaxDebtorNameTypeDomain;
	
		public static readonly VallaraDomain TaxDebtorIdTypeDomain;
	
		public static readonly VallaraDomain ProductIdTypeDomain;
	
		public static readonly VallaraDomain ProductNameTypeDomain;
	
		public static readonly VallaraDomain VersionTypeDomain;
	
		public static readonly VallaraDomain SerialNumberTypeDomain;
	
		public static readonly VallaraDomain DescriptionTypeDomain;
	
		public static readonly VallaraDomain CommentTypeDomain;
	
		public static readonly VallaraDomain NotificationEmailTypeDomain;
	
		public static readonly VallaraDomain LoginTypeDomain;
	
		public static readonly VallaraDomain CodeEventTypeDomain;
	
		public static readonly VallaraDomain PortalNameTypeDomain;
	
		public static readonly VallaraDomain MD5KeyTypeDomain;
	
		public static readonly VallaraDomain OperationKeyTypeDomain;
	
		public static readonly VallaraDomain SeedTypeDomain;
	
		public static readonly VallaraDomain DeclarationUrlTypeDomain;
	
		public static readonly VallaraDomain TrackingUrlTypeDomain;
	
		public static readonly VallaraDomain InformationUrlTypeDomain;
	
		public static readonly VallaraDomain StatusNameTypeDomain;
	
		public static readonly VallaraDomain LabelTypeDomain;
	
		public static readonly VallaraDomain RecipientIdTypeDomain;
	
		public static readonly VallaraDomain FacilityIdTypeDomain;
	
		public static readonly VallaraDomain RecipientNameTypeDomain;
	
		public static readonly VallaraDomain FacilityNameTypeDomain;
	
		/// <summary>
		/// This one uses the non-nullable default boolean domain.
		/// </summary>
		public static readonly VallaraDomain ExpandedDomain;
	
		/// <summary>
		/// Unlike ExpandedDomain, this domain accepts null.
		/// </summary>
		public static readonly VallaraDomain IsExpandedTypeDomain;
	
		public static readonly VallaraDomain LabelRowTypeDomain;
	
		// "Package SBMIdType (null values not allowed)" adding 
		public static readonly VallaraDomain SBMIdTypeNonNullDomain;

		// Imported Cug SBM worlds


		public readonly Eai.Shell.Model.Main.EaiModel ImportedEaiModel = Eai.Shell.Model.Main.EaiModel.Instance;

		/// <summary>
		/// The runtime runs this before any static member is read and before the first instance is
		/// built, so the domains are set before the instance constructor uses the world.
		/// </summary>
		static EdiModel ()
		{
			// Domains


			NameTypeDomain = VallaraString.DefaultDomain;
	
			SBMIdTypeDomain = VallaraString.DefaultDomain;
	
			OrigineTypeDomain = VallaraString.DefaultDomain;
	
			DestinationTypeDomain = VallaraString.DefaultDomain;
	
			TaxDebtorNameTypeDomain = VallaraString.DefaultDomain;
	
			TaxDebtorIdTypeDomain = VallaraString.DefaultDomain;
	
			ProductIdTypeDomain = VallaraString.DefaultDomain;
	
			ProductNameTypeDomain = VallaraString.DefaultDomain;
	
			VersionTypeDomain = VallaraString.DefaultDomain;
	
			SerialNumberTypeDomain = VallaraString.DefaultDomain;
	
			DescriptionTypeDomain = VallaraString.DefaultDomain;
	
			CommentTypeDomain = VallaraString.DefaultDomain;
	
			NotificationEmailTypeDomain = VallaraString.DefaultDomain;
	
			LoginTypeDomain = VallaraString.DefaultDomain;
	
			CodeEventTypeDomain = VallaraString.DefaultDomain;
	
			PortalNameTypeDomain = VallaraString.DefaultDomain;
	
			MD5KeyTypeDomain = VallaraString.DefaultDomain;
	
			OperationKeyTypeDomain = VallaraString.DefaultDomain;
	
			SeedTypeDomain = VallaraString.DefaultDomain;
	
			DeclarationUrlTypeDomain = VallaraString.DefaultDomain;
	
			TrackingUrlTypeDomain = VallaraString.DefaultDomain;
	
			InformationUrlTypeDomain = VallaraString.DefaultDomain;
	
			StatusNameTypeDomain = VallaraString.DefaultDomain;
	
			LabelTypeDomain = VallaraString.DefaultDomain;
	
			RecipientIdTypeDomain = VallaraString.DefaultDomain;
	
			FacilityIdTypeDomain = VallaraString.DefaultDomain;
	
			RecipientNameTypeDomain = VallaraString.DefaultDomain;
	
			FacilityNameTypeDomain = VallaraString.DefaultDomain;
	
			ExpandedDomain = VallaraBoolean.DefaultDomain;
	
			IsExpandedTypeDomain = VallaraBoolean.NullableDomain;
	
			LabelRowTypeDomain = VallaraString.DefaultDomain;
	
			
// This receives the same VallaraString.DefaultDomain object as SBMIdTypeDomain.
SBMIdTypeNonNullDomain = VallaraString.DefaultDomain;
	
		}

		/// <summary>
		/// The base world receives "Declaration" and "1".
		/// </summary>
		protected EdiModel () : base("Declaration", "1")
		{
			// Define this world's own enum domains
			this.AddDomain(VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiDeclarationDeclarationTypeEnum), false));
			// Each enum domain is built from its C# enum type with the flag set to false.
			this.AddDomain(VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiTypeErrorCode), false));
			this.AddDomain(VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiDeclarationNatureEnum), false));
			this.AddDomain(VallaraCSharpEnum.Domain.MakeDomain(typeof(EdiDeclarationTypeEnum), false));

			// Both namespaces of this model are imported so their types are visible to the world.
			this.AddImportedPackage("Eai.Services.Declarations.Model.Main");
			this.AddImportedPackage("Eai.Services.Declarations.Model.Declaration");
			// Field initializers run before any constructor body. ImportedEaiModel therefore
			// already holds whatever EaiModel.Instance returned when this object was created.
			this.AddImportedWorld(ImportedEaiModel);

			// Others
			this.AutoCreateSubObjects = true;
			// Both options are set after the domains and imports are registered.
			this.UseScopeMode = true;
		}
		
		// Main manager instance

		static private EdiModel _instance;

		/// <summary>
		/// This returns null until a derived class assigns it through the protected setter. Nothing
		/// in this class creates the instance.
		/// </summary>
		public static EdiModel Instance
		{
			get 
			{
				
				return _instance;
			}
			protected set 
			{
				_instance = value;
			}
		}
		
		/// <summary>
		/// Derived worlds supply the main manager model.
		/// </summary>
		public abstract EdiMainManagerModel MainManagerModel
		{
			get;
		}

		/// <summary>
		/// This returns the manager model that holds the declaration sub-models, not an
		/// EdiDeclarationModel.
		/// </summary>
		public abstract EdiDeclarationManagerModel DeclarationModel
		{
			get;
		}
		#endregion	
	}
}
