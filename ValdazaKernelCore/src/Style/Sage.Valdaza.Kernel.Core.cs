using Valdaza.Kernel.Core.FileManager;
namespace Valdaza.Kernel.Core.Style
{
	using System;
	using System.IO;
	
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.IO;

	using Valdaza.Kernel.Core.Server;

	public sealed class ValdazaThemeManager : VallaraScriptable
	{
			private static readonly string SettingsName = "themeSettings.xml";
			private static readonly string CopyFromThemeName = "CopyFromThemeName";
			private static readonly string CopyFromThemeColor = "CopyFromThemeColor";	
			
			
	
    	#region methods 
    	
    		public static string GetMasterThemesDir(ValdazaSite site)
			{
				if (site == null)
				{
					return null;
				}
				
			    FileManager.FileManager fileManager = site.ResourceManager.FileManager;
			    
			    if (fileManager == null)
			    {
			    	return null;
				}
			    
			    string themeSiteDir = fileManager.GetRegisterLocalPath("_global#map#ThemesResources");
				int pos;			    
			    if (themeSiteDir != null)
			    {
			    	pos = themeSiteDir.LastIndexOf(FileManager.FileManager.BSc);
			    	return VallaraString.SubString(themeSiteDir, 0, pos);
			    }
			    
			    
			    string globalDir = fileManager.GetRegisterLocalPath("_global");
			    
			    if (globalDir == null)
			    {
			    	throw new VallaraException("internal error : no _global directory registered");
			    }
			    
			    themeSiteDir = globalDir+FileManager.FileManager.BSc+FileManager.FileManager.DIR_THEMES;   
			    
			    return themeSiteDir;	
			}
			
			public static string GetSiteThemesDir(ValdazaSite site)
			{
				if (site == null)
				{
					return null;
				}

				string siteName = site.SiteName;
				
			    FileManager.FileManager fileManager = site.ResourceManager.FileManager;
			    
			    if (fileManager == null)
			    {
			    	return null;
				}
				
				string workSite = siteName + "#work";
			    string workSiteDir = fileManager.GetRegisterLocalPath(workSite);
			    
			    if (workSiteDir == null)
			    {
			    	VallaraLog.Debug("missing work directory for site : "+siteName);
			    	return null;
			    }
			    
			    string themeSiteDir = workSiteDir+FileManager.FileManager.BSc+FileManager.FileManager.DIR_THEMES;   
			    
			    return themeSiteDir;			    
			}
			
			public static string GetSiteThemesUploadDir(ValdazaSite site)
			{
				if (site == null)
				{
					return null;
				}
				
				string siteName = site.SiteName;
				
			    FileManager.FileManager fileManager = site.ResourceManager.FileManager;
			    
			    if (fileManager == null)
			    {
			    	return null;			    	
				}
				
				string workSite = siteName + "#work";
			    string workSiteDir = fileManager.GetRegisterLocalPath(workSite);
			    
			    if (workSiteDir == null)
			    {
			    	VallaraLog.Debug("missing work directory for site : "+siteName);
			    	return null;
			    }
			    
			    string themeSiteDir = workSiteDir+FileManager.FileManager.BSc + FileManager.FileManager.DIR_UPLOAD + FileManager.FileManager.BSc + FileManager.FileManager.ValdazaDirectory(site.MasterKey) + FileManager.FileManager.BSc + FileManager.FileManager.DIR_THEMES;   
			    
			    return themeSiteDir;			    
			}			
						
		public static VallaraCollection GetAllThemes(ValdazaSite site)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemesInDir(res, GetMasterThemesDir(site));
			GetThemesInDir(res, GetSiteThemesDir(site), true);
			GetThemesInDir(res, GetSiteThemesUploadDir(site), true);

			return res.Freeze();
		}
		
		public static VallaraCollection GetMasterThemes(ValdazaSite site)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemesInDir(res, GetMasterThemesDir(site));

			return res.Freeze();
		}
		
		public static VallaraCollection GetSiteThemes(ValdazaSite site)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemesInDir(res, GetSiteThemesDir(site), true);
			GetThemesInDir(res, GetSiteThemesUploadDir(site), true);

			return res.Freeze();
		}
		
		public static VallaraCollection GetSiteThemesLowerCase(ValdazaSite site)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();

			GetThemesInDir(res, GetSiteThemesDir(site), true, true);
			GetThemesInDir(res, GetSiteThemesUploadDir(site), true, true);

			return res.Freeze();
		}		
		
		public static VallaraCollection GetAllThemeColors(ValdazaSite site, string themeName)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemeColorsInDir(res, GetMasterThemesDir(site), themeName);			
			GetThemeColorsInDir(res, GetSiteThemesDir(site), themeName);
			GetThemeColorsInDir(res, GetSiteThemesUploadDir(site), themeName);
			
			return res.Freeze();
		}
		
		
		public static VallaraCollection GetMasterThemeColors(ValdazaSite site, string themeName)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemeColorsInDir(res, GetMasterThemesDir(site), themeName);			

			return res.Freeze();
		}		
		
		public static VallaraCollection GetSiteThemeColors(ValdazaSite site, string themeName)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemeColorsInDir(res, GetSiteThemesDir(site), themeName);
			GetThemeColorsInDir(res, GetSiteThemesUploadDir(site), themeName);

			return res.Freeze();
		}		
		
		public static VallaraCollection GetSiteThemeColorsLowerCase(ValdazaSite site, string themeName)
		{
			VallaraCollection res = VallaraString.DefaultDomain.NewCollection();
			
			GetThemeColorsInDir(res, GetSiteThemesDir(site), themeName, true);
			GetThemeColorsInDir(res, GetSiteThemesUploadDir(site), themeName, true);
			
			return res.Freeze();
		}			
		
		public static void GetThemesInDir(VallaraCollection result, string themeSiteDir)
		{
			GetThemesInDir(result, themeSiteDir, false, false);
		}
		
		public static void GetThemesInDir(VallaraCollection result, string themeSiteDir, bool isCustom)
		{
			GetThemesInDir(result, themeSiteDir, isCustom, false);
		}
		
		public static void GetThemesInDir(VallaraCollection result, string themeSiteDir, bool isCustom, bool convToLower)
		{
	    	if (themeSiteDir == null)
	    	{
	    		return;
			}
			
			DirectoryInfo dir = new DirectoryInfo(themeSiteDir + "\\resources");
			
			if (!dir.Exists)
			{
				return;
			}
			
			DirectoryInfo[] dirInfo = dir.GetDirectories();
			
			for (int i = 0; i < dirInfo.Length; i++)
			{
				string themeName = dirInfo[i].Name;				

				if (!(themeName.ToLower().Equals("cvs") || themeName.ToLower().Equals("_svn") || themeName.ToLower().Equals(".svn")))
				{
					if (isCustom && !VallaraFile.DirectoryContainsFile(dirInfo[i], ".valdaza"))
					{
						continue;
					}
					
					if (convToLower)
					{
						result.AddOrReplaceObject(themeName.ToLower());
					}
					else
					{
						result.AddOrReplaceObject(themeName);					
					}	
				}	
			}				
		}
		
		public static void GetThemeColorsInDir(VallaraCollection result, string themeDir, string themeName)
		{
			GetThemeColorsInDir(result, themeDir, themeName, false);
		}
		
		public static void GetThemeColorsInDir(VallaraCollection result, string themeDir, string themeName, bool convertToLower)
		{
	    	if (themeDir == null)
	    	{
	    		return;
			}

			DirectoryInfo dir = new DirectoryInfo(themeDir + "\\resources\\"+themeName);
			
			if (!dir.Exists)
			{
				return;
			}			

	    	DirectoryInfo[] dirInfo = dir.GetDirectories();
			
			foreach (DirectoryInfo color in dirInfo)
			{
				string colorName = color.Name;				

				if ((!(colorName.ToLower().Equals("default") || colorName.ToLower().Equals("cvs") || colorName.ToLower().Equals("_svn") || colorName.ToLower().Equals(".svn"))))
				{
					
					if (convertToLower)
					{
						result.AddOrReplaceObject(colorName.ToLower());
					}
					else
					{
						result.AddOrReplaceObject(colorName);					
					}
				}
			}
		}
		
		public static bool IsColorOfSkin(string color, string theme)
		{
			if (theme != null)
			{
				DirectoryInfo themeDir = new DirectoryInfo(theme);
				DirectoryInfo[] dirInfo = themeDir.GetDirectories();
			
				foreach (DirectoryInfo colorDir in dirInfo)
				{	
					if (colorDir.Name.ToLower().Equals(color.ToLower()))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public static bool IsMasterTheme(ValdazaSite site, string themeName)
		{
			if (themeName == null)
			{
				return false;
			}
			
			string tn = themeName.ToLower();
			VallaraCollection masterColl = GetMasterThemes(site);

			foreach (string n in masterColl)
			{
				string tnm = n.ToLower();				
				if (tn.Equals(tnm))
				{
					return true;
				}
			}
			
			return false;
		}
		
		public static void CreateThemeSettings(ValdazaSite site, string themeName, string themeColor, string themeNameFrom, string themeColorFrom)
		{
			CreateThemeSettings(GetSiteThemesDir(site), themeName, themeColor, themeNameFrom, themeColorFrom);
		}
		
		public static void CreateThemeSettings(string siteThemeDir, string themeName, string themeColor, string themeNameFrom, string themeColorFrom)
		{
			if (siteThemeDir == null)
			{
				return;
			}
			
			string dir = siteThemeDir + FileManager.FileManager.BSc + FileManager.FileManager.DIR_RESOURCES + FileManager.FileManager.BSc + themeName + FileManager.FileManager.BSc + themeColor;
			VallaraApplicationSettings settings = new VallaraApplicationSettings(dir, SettingsName);
			
			settings.SetStringValue(CopyFromThemeName, themeNameFrom);
			settings.SetStringValue(CopyFromThemeColor, themeColorFrom);						
		}
		
		public static string[] GetThemeSettings(ValdazaSite site, string themeName, string themeColor)
		{
			return GetThemeSettings(GetSiteThemesDir(site), themeName, themeColor);
		}
		
		public static string[] GetThemeSettings(string siteThemeDir, string themeName, string themeColor)
		{
			string[] res = new string[2];
			
			if (siteThemeDir == null)
			{
				res[0] = themeName;
				res[1] = themeColor;
				
				return res;
			}		
			
			string dir = siteThemeDir + FileManager.FileManager.BSc + FileManager.FileManager.DIR_RESOURCES + FileManager.FileManager.BSc + themeName + FileManager.FileManager.BSc + themeColor;
			VallaraApplicationSettings settings = new VallaraApplicationSettings(dir, SettingsName);
			
			res[0] = settings.GetStringValue(CopyFromThemeName, "");
			res[1] = settings.GetStringValue(CopyFromThemeColor, "");	
			
			return res;
		}
				
	#endregion methods	
	}
}

namespace Valdaza.Kernel.Core.Variable
{
	using System;
	using System.Threading;

	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Core;
	
	using Valdaza.Kernel.Core.Compiler;

    public sealed class VariableManager : IVariableManager
	{
    	#region variables
    		private VallaraHashtable _values = null;
    		private VallaraHashtable _initState = null;
    		private ValdazaVariableScopeEnum? _scopeType = null;   		
    	#endregion variables	

		#region constructor
		public VariableManager(ValdazaVariableScopeEnum scopeType)
		{
			this._values = new VallaraHashtable();
			this._initState = new VallaraHashtable();
			this._scopeType = scopeType;
		}
		#endregion constructor
    	
		#region methods
		public void Reset()
		{
			ResetInitializer(null);
			this._values = new VallaraHashtable();
		}
		
		public void UpdateThread()
		{
			if (this._scopeType != ValdazaVariableScopeEnum.Thread )
			{
				return;
			}
			
			lock (this._values.SyncRoot)
			{	
				foreach (string rawKey in this._values.Keys)
				{
					string key = rawKey;
					int pos = key.IndexOf(".");
					
					if (pos >= 0)
					{
						key = VallaraString.SubString(key, pos + 1);
					}
					
					object val = this._values[rawKey];
					VallaraCurrentThread.SetGlobalContextVariable(key, val);
				}
			}
		}
		
		private void _verifyInitializer(IVariableContext varContext, ProgEvalContext evalContext)
		{
			string key = varContext.VarContextKey;
			object init;
			
			lock (this._initState.SyncRoot)
			{
				init = this._initState[key];
			}
			   			
			if (init == null)
			{
				lock (this._initState.SyncRoot)
				{
					this._initState[key] = VallaraBoolean.True;
				}
				
				varContext.InitVar(evalContext, _scopeType);
			}
		}
		
		public object GetVar(ProgEvalContext evalContext, IVariableContext varContext, string key, VallaraDomain type)
		{
			_verifyInitializer(varContext, evalContext);

			string metaKey = varContext.VarContextKey + key;
			object res = null;
			
			if (this._scopeType == ValdazaVariableScopeEnum.Cookie)
			{
				string v = evalContext.Session.ValdazaConnector.ReadCookie("Valdaza", metaKey, null);
				res = (v == null ? null : type.EditParse(null, key, v, null));
			}

			if (res == null)
			{
				lock (this._values.SyncRoot)
				{
					res = this._values[metaKey];
				}
			}
			
			return res;
		}
		
		public void SetVar(ProgEvalContext evalContext, IVariableContext varContext, string key, object val, bool isInitialAssign, VallaraDomain type)
		{
			_verifyInitializer(varContext, evalContext);

			string metaKey = varContext.VarContextKey + key;

			lock (this._values.SyncRoot)
			{
				this._values.Remove(metaKey);
				
				if (val != null)
				{
					this._values[metaKey] = val;
				}
			}
			
			if (this._scopeType == ValdazaVariableScopeEnum.Cookie)
			{
				if (!isInitialAssign)
				{
					evalContext.Session.ValdazaConnector.WriteCookie("Valdaza", metaKey, val == null ? null : val.ToString());
				}
			}	
			else if (this._scopeType == ValdazaVariableScopeEnum.Thread)
			{
				VallaraCurrentThread.SetGlobalContextVariable(key, val);
			}
		}
		
		public void ResetInitializer(IVariableContext varContext)
		{
			lock (this._initState.SyncRoot)
			{				
				if (varContext != null)
				{
					string key = varContext.VarContextKey;
					this._initState.Remove(key);
				}
				else
				{
					this._initState.Clear();
				}
			}			
		}		

		#endregion methods
	}
}

namespace Valdaza.Kernel.Core.Compiler {
    using System;
    
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    internal class ValdazaCompilerStringsBase {
        
        private static System.Resources.ResourceManager _resourceManager;
        
        private static System.Globalization.CultureInfo _resourceCulture;
        
        protected internal ValdazaCompilerStringsBase() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Valdaza.Kernel.Core.Compiler.ValdazaCompilerStringsBase", typeof(ValdazaCompilerStringsBase).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }
        
        internal static string Cookie {
            get {
                return ResourceManager.GetString("Cookie", _resourceCulture);
            }
        }
        
        internal static string Global {
            get {
                return ResourceManager.GetString("Global", _resourceCulture);
            }
        }
        
        internal static string Page {
            get {
                return ResourceManager.GetString("Page", _resourceCulture);
            }
        }
        
        internal static string Session {
            get {
                return ResourceManager.GetString("Session", _resourceCulture);
            }
        }
        
        internal static string Thread {
            get {
                return ResourceManager.GetString("Thread", _resourceCulture);
            }
        }
    }
    
    
    internal sealed class ValdazaCompilerStrings : ValdazaCompilerStringsBase {
        
        public ValdazaCompilerStrings() {
        }
    }
}
