namespace Valdaza.Kernel.Core.Resource
{
	/// <summary>
	/// Defines the resource management strings
	/// </summary>
	public sealed class ValdazaResourceStrings
	{
		/// <summary>The default language</summary>
		public static string DEFAULT_LANGUAGE = null;

		/// <summary>The default resource version.</summary>
		public static string DEFAULT_VERSION = "1.0";

		/// <summary>The resource descriptor prefix.</summary>
		public static string RESOURCE_PREFIX = "valdaza-resource:";

		/// <summary>The resource descriptor prefix, abbreviated.</summary>
		public static string RESOURCE_PREFIX_SHORT = "valdaza-resource";
		/// <summary>
		/// These fields are public static and neither const nor readonly. Any code can reassign
		/// them at runtime, and every later lookup and key then uses the new value. The location
		/// prefixes are matched with StartsWith, so no prefix should be the start of another.
		/// </summary>
		public static string MAIN_TAG = "resources";
		/// <summary>
		/// The common start of RESOURCE_PREFIX and of each type prefix below, such as "valdaza-page"
		/// style values like "valdaza-render" and "valdaza-list".
		/// </summary>
		public static string VALDAZA_PREFIX = "valdaza-";


		/// <summary>The resource location prefix that indicates contents should insert inline.</summary>
		public static string RESOURCE_INLINE = "inline:";

		/// <summary>The resource location prefix that indicates contents are locates in the same module as the C# type.</summary>
		public static string RESOURCE_INTERNAL = "internal:";

		/// <summary>The resource location prefix that indicates resources are located on the local file system.</summary>
		public static string RESOURCE_FILE = "file:";

		/// <summary>The resource location prefix that indicates resources are located remotely, from an http server.</summary>
		public static string RESOURCE_URL = "url:";

		/// <summary>The resource location prefix that indicates resources are found within the gateway application.</summary>
		public static string RESOURCE_APP = "app:";

		/// <summary>The "language" resource attribute.</summary>
		public static string ATTR_LANGUAGE = "language";

		/// <summary>The "device" resource attribute.</summary>
		public static string ATTR_DEVICE = "device";

		/// <summary>The "version" resource attribute.</summary>
		public static string ATTR_VERSION = "version";

		/// <summary>The "resource" resource attribute.</summary>
		public static string ATTR_RESOURCE = "resource";

		/// <summary>The "value" resource attribute.</summary>
		public static string ATTR_VALUE = "value";

		/// <summary>The "id" resource attribute.</summary>
		public static string ATTR_ID = "id";

		/// <summary>The "name" resource attribute.</summary>
		public static string ATTR_NAME = "name";

		/// <summary>The "include" resource element.</summary>
		public static string RESOURCE_INCLUDE = "include";
		public static string ATTR_FILE = "file";
		/// <summary>
		/// Same values as THEME_NAME and THEME_COLOR below, so the attribute names and the property
		/// names agree.
		/// </summary>
		public static string ATTR_THEME_NAME = "themeName";
		public static string ATTR_THEME_COLOR = "themeColor";

		/// <summary>The namespace for pages</summary>
		public static string PAGE_PACKAGE = "Valdaza.Kernel.Tags.Render";

		/// <summary>The resource type for pages</summary>
		public static string PAGE_RESOURCE = "page";

		/// <summary>The resource type prefix for pages</summary>
		public static string PAGE_RESOURCE_PREFIX = "valdaza-render";

		/// <summary>The resource class prefix for pages</summary>
		public static string PAGE_CLASS_PREFIX = "valdaza_";

		/// <summary>The resource device for pages</summary>
		public static string PAGE_DEVICE = "generic";

		/// <summary>
		/// The namespace for prog
		/// </summary>
		public static string PROG_PACKAGE = "Valdaza.Kernel.Tags.Progs";

		/// <summary>The resource type for prog</summary>
		public static string PROG_RESOURCE = "prog";

		/// <summary>The resource type prefix for prog</summary>
		public static string PROG_RESOURCE_PREFIX = "valdaza-prog";

		/// <summary>The resource class prefix for prog</summary>
		public static string PROG_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for list
		/// </summary>
		public static string LIST_PACKAGE = "Valdaza.Kernel.Tags.List";

		/// <summary>The resource type for list</summary>
		public static string LIST_RESOURCE = "list";

		/// <summary>The resource type prefix for list</summary>
		public static string LIST_RESOURCE_PREFIX = "valdaza-list";

		/// <summary>The resource class prefix for list</summary>
		public static string LIST_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for style
		/// </summary>
		public static string STYLE_PACKAGE = "Valdaza.Kernel.Tags.Style";

		/// <summary>The resource type for style</summary>
		public static string STYLE_RESOURCE = "style";

		/// <summary>The resource type prefix for style</summary>
		public static string STYLE_RESOURCE_PREFIX = "valdaza-style";

		/// <summary>The resource class prefix for style</summary>
		public static string STYLE_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for layout
		/// </summary>
		public static string LAYOUT_PACKAGE = "Valdaza.Kernel.Tags.LayoutV2";

		/// <summary>The resource type for layout</summary>
		public static string LAYOUT_RESOURCE = "layout";

		/// <summary>The resource type prefix for layout</summary>
		public static string LAYOUT_RESOURCE_PREFIX = "valdaza-layout";

		/// <summary>The resource class prefix for layout</summary>
		public static string LAYOUT_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for menu
		/// </summary>
		public static string MENU_PACKAGE = "Valdaza.Kernel.Tags.Menu";

		/// <summary>The resource type for menu</summary>
		public static string MENU_RESOURCE = "menu";

		/// <summary>The resource type prefix for menu</summary>
		public static string MENU_RESOURCE_PREFIX = "valdaza-menu";

		/// <summary>The resource class prefix for menu</summary>
		public static string MENU_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for script
		/// </summary>
		public static string SCRIPT_PACKAGE = "Valdaza.Kernel.Tags.Script";

		/// <summary>The resource type for script</summary>
		public static string SCRIPT_RESOURCE = "script";

		/// <summary>The resource type prefix for script</summary>
		public static string SCRIPT_RESOURCE_PREFIX = "valdaza-script";

		/// <summary>The resource class prefix for script</summary>
		public static string SCRIPT_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for publications
		/// </summary>
		public static string PUBLICATIONS_PACKAGE = "Valdaza.Kernel.Tags.Publications";

		/// <summary>The resource type for publications</summary>
		public static string PUBLICATIONS_RESOURCE = "publication";

		/// <summary>The resource type prefix for publications</summary>
		public static string PUBLICATIONS_RESOURCE_PREFIX = "valdaza-publication";

		/// <summary>The resource class prefix for publications</summary>
		public static string PUBLICATIONS_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for datasource
		/// </summary>
		public static string DATASOURCE_PACKAGE = "Valdaza.Kernel.Tags.Datasource";

		/// <summary>The resource type for datasource</summary>
		public static string DATASOURCE_RESOURCE = "datasource";

		/// <summary>The resource type prefix for datasource</summary>
		public static string DATASOURCE_RESOURCE_PREFIX = "valdaza-datasource";

		/// <summary>The resource class prefix for datasource</summary>
		public static string DATASOURCE_CLASS_PREFIX = "ValdazaXml";
		public static string DATASOURCE_TAG = "data";

		/// <summary>
		/// The namespace for datasourceext
		/// </summary>
		public static string DATASOURCE_EXT_PACKAGE = "Valdaza.Kernel.Tags.Datasource";

		/// <summary>The resource type for datasourceext</summary>
		public static string DATASOURCE_EXT_RESOURCE = "datasourceext";

		/// <summary>The resource type prefix for datasourceext</summary>
		public static string DATASOURCE_EXT_RESOURCE_PREFIX = "valdaza-ext-datasource";

		/// <summary>The resource class prefix for datasourceext</summary>
		public static string DATASOURCE_EXT_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for dictionary
		/// </summary>
		public static string DICTIONARY_PACKAGE = "Valdaza.Kernel.Tags.Dictionaries";

		/// <summary>The resource type for dictionary</summary>
		public static string DICTIONARY_RESOURCE = "dictionary";

		/// <summary>The resource type prefix for dictionary</summary>
		public static string DICTIONARY_RESOURCE_PREFIX = "valdaza-dictionary";

		/// <summary>The resource class prefix for dictionary</summary>
		public static string DICTIONARY_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for cache
		/// </summary>
		public static string CACHE_PACKAGE = "Valdaza.Kernel.Tags.Cache";

		/// <summary>The resource type for cache</summary>
		public static string CACHE_RESOURCE = "cache";

		/// <summary>The resource type prefix for cache</summary>
		public static string CACHE_RESOURCE_PREFIX = "valdaza-cache";

		/// <summary>The resource class prefix for cache</summary>
		public static string CACHE_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// The namespace for tab
		/// </summary>
		public static string TAB_PACKAGE = "Valdaza.Kernel.Tags.Tab";

		/// <summary>The resource type for tab</summary>
		public static string TAB_RESOURCE = "tab";

		/// <summary>The resource type prefix for tab</summary>
		public static string TAB_RESOURCE_PREFIX = "valdaza-tab";

		/// <summary>The resource class prefix for tab</summary>
		public static string TAB_CLASS_PREFIX = "Valdaza";

		/// <summary>
		/// These are the names that ValdazaResourceDescriptor.GetProperties accepts, matched exactly
		/// and case-sensitively. Changing a value changes which name that lookup answers to.
		/// LANGUAGE, DEVICE and VERSION hold the same text as ATTR_LANGUAGE, ATTR_DEVICE and
		/// ATTR_VERSION.
		/// </summary>
		public static string LANGUAGE = "language";
		public static string LANGUAGE_COUNTRY = "languageCountry";
		public static string LANGUAGE_VARIANT = "languageVariant";
		public static string THEME_NAME = "themeName";
		public static string THEME_COLOR = "themeColor";

		public static string DEVICE = "device";
		public static string VERSION = "version";
		/// <summary>
		/// SITENAME and VERSIONSECKEY have no ATTR_ counterpart in this class.
		/// </summary>
		public static string SITENAME = "siteName";
		public static string VERSIONSECKEY = "versionSecKey";

		public static string BeforeActionHook = "BeforeActionHook";
		public static string GlobalMessage = "GlobalMessage";
	}
}
