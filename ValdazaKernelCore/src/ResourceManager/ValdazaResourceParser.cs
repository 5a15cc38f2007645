/*
 * Reads XML resource-description files and turns them into resource objects registered with a
 * resource manager. LoadResourcesFile loads a document, records its path in a per-pass table of
 * loaded files, and hands the document to ParseDocumentNode along with a LoadResourceParserCB that
 * carries the load context. ParseDocumentNode follows include elements through the callback and
 * sends every other section through _parseResourcesNode and _parseResourceNode. A resource
 * carrying a resource attribute is loaded by LoadChainResources from file entries or a URL; any
 * other resource is built by _loadInternalResource from its inline XML. Each object comes from a
 * factory looked up in the world by type name and is filled by _readFromXmlElement, and
 * _loadResourceChilds then builds its element tree.
 */
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using System;
using System.Net;
using System.Text;
using System.Xml;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Xml;
using Valdaza.Kernel.Core.CoreInterface;
using Valdera.Kernel.IO;
using Valdera.Kernel.Diagnostics;

namespace Valdaza.Kernel.Core.ResourceManager
{
	/// <summary>
	/// Holds one resource manager, world, XML conversion handler and counter set, which every load
	/// run by the instance shares.
	/// </summary>
	public sealed class ValdazaResourceParser
	{
		// Constructor(s) --

		public ValdazaResourceParser (ValdazaResourceManager resourceManager)
		{
			_resourceManager = resourceManager;
			// The counters may be null; every use below checks for that first.
			_counters = _resourceManager.Counters;
			// Chooses the XML converter from the manager's MasterKey. An empty key and the next
			// two keys select ValdazaConverterV1toV2, and the following six select
			// ValdazaConverterV2toV2b. Any other key leaves _xmlConversionHandler null, so
			// _readFromXmlElement hands elements to the factories unchanged.
			if (resourceManager.MasterKey.Length == 0) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV1toV2();
			} else if (resourceManager.MasterKey.Equals("Integrale_v4")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV1toV2();
			} else if (resourceManager.MasterKey.Equals("FirstTest_1")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV1toV2();
			} else if (resourceManager.MasterKey.Equals("Integrale_v4_10")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV2toV2b();
			} else if (resourceManager.MasterKey.Equals("Integrale")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV2toV2b();
			} else if (resourceManager.MasterKey.Equals("ECommerce_v2")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV2toV2b();
			}else if (resourceManager.MasterKey.Equals("Victoria_1")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV2toV2b();
			} else if (resourceManager.MasterKey.Equals("ECommerce_v2_prev")) {
				_xmlConversionHandler=new Valdaza.Kernel.Core.Converter.ValdazaConverterV2toV2b();
			} else if (resourceManager.MasterKey.Equals ("Convert")) {
				_xmlConversionHandler = new Valdaza.Kernel.Core.Converter.ValdazaConverterV2toV2b();
			}
			
			// The world supplies every factory lookup, through LookupDomain and
			// GetResourceFactory.
			_world = _resourceManager.Server.World;
		}

		/// <summary>
		/// Sets only the world. The resource manager, counters and conversion handler stay unset,
		/// so XML is read without conversion.
		/// </summary>
		public ValdazaResourceParser (ValdazaWorld world)
		{
			_world = world;
		}

		// Public methods --
		
		public VallaraHashtable LoadResourcesFile(string path)
		{
			// Overload for a single path. It starts with empty resource and visited-file tables,
			// uses normal (non-reload) mode and the site name "dummy", and returns the loaded
			// resources keyed by identifier.
			VallaraHashtable resHt = new VallaraHashtable();
			VallaraHashtable loadFile = new VallaraHashtable();
			
			this.LoadResourcesFile(new FileEntry(path, null),false,resHt,loadFile,"dummy");
			return resHt;
		}
		
		/// <summary>
		/// Connects parser events back to this parser together with the load context.
		/// LoadResourcesFile sets all six write-only properties before parsing starts, and the
		/// methods below read them when the parser calls in.
		/// </summary>
		private class LoadResourceParserCB : ValdazaResourceParserCB
		{
			private    ValdazaResourceParser _parser;
			private    string _siteName;
			private    VallaraHashtable _loadFile;
			private    VallaraHashtable _loadResource;
			private    bool _reloadMode;
			private    FileEntry  _resourceFile;
			
			public    ValdazaResourceParser Parser
			{
				set
				{
					_parser=value;
				}
			}
			
			public    string SiteName
			{
				set
				{
					_siteName=value;
				}
			}
			
			public    VallaraHashtable LoadFile
			{
				set
				{
					_loadFile=value;
				}
			}
			
			public    VallaraHashtable LoadResource
			{
				set
				{
					_loadResource=value;
				}
			}
			
			public    bool ReloadMode
			{
				set
				{
					_reloadMode=value;
				}
			}
			
			public    FileEntry ResourceFile
			{
				set
				{
					_resourceFile=value;
				}
			}
			
			/// <summary>
			/// Hands a chain reference to LoadChainResources and discards the return value. In the
			/// file branch, LoadChainResources itself puts each loaded resource into _loadResource.
			/// </summary>
			public    void LocateChainResourceHeader(FileEntry resourceFile,string chain,string  id,string resType,XmlNode elt,string language,string device,string version,string themeName,string themeColor)
			{
				_parser.LoadChainResources(resourceFile,chain,id,resType,elt,_reloadMode,_loadResource,_siteName,language,device,version,themeName,themeColor,_loadFile);
			}
			
			public    void LocateInternalResourceHeader(string id,string resType,XmlNode elt,XmlNode eltRes,string language,string device,string version,string themeName,string themeColor)
			{
				// The result is null when the manager's ShouldLoad declines the resource; nothing
				// is stored in that case.
				ValdazaResource res = _parser._loadInternalResource(id,resType,_resourceFile,elt,eltRes,_reloadMode,language,device,version,themeName,themeColor);
				if(res != null)
				{
					// Keyed by identifier, so a later resource with the same identifier replaces
					// the earlier entry in this table.
					_loadResource[res.Identifier]=res;
				}
				
			}
			
			public    void LocateIncludeNode(FileEntry resourceFile,string fileName)
			{
				// Includes are followed only on a first load and only when a manager exists; a
				// reload does not re-read included files. The shared _loadFile table goes along so
				// files already read in this pass are skipped.
				if (!_reloadMode && _parser._resourceManager != null)
				{
					_parser._resourceManager.LoadResourceFile(fileName,_siteName,true,_loadFile);
					resourceFile.AddInclude(fileName);
				}
			}
		}

		public    void LoadResourcesFile(FileEntry resourceFile,bool reloadMode,VallaraHashtable loadResource,VallaraHashtable loadFile,string siteName)
		{
			// The load stamp is updated even when the path turns out to be already loaded in this
			// pass.
			resourceFile.UpdateLastLoadStamp();

			string localPath = resourceFile.LocalPath;
			try
			{
				// loadFile is the visited set for one load pass. The path is marked before
				// parsing, so an include cycle that leads back to this file returns here instead
				// of recursing forever.
				if (loadFile[localPath] != null)
				{
					return;
				}
				loadFile[localPath]=VallaraBoolean.True;

				resourceFile.MustBeLoad=true;

				// Uses the manager's shared NameTable so element names from all loaded files share
				// string instances.
				XmlDocument doc = VallaraFile.LoadXmlDocument(resourceFile.LocalPath,this._resourceManager.NameTable);
				// The line-number cache fills only when file positions are kept;
				// _setFilePositionInfo depends on it later.
				if(ValdazaEnvironment.KeepFilePos)
					VallaraXml.FillLineNumberCache(doc,resourceFile.LocalPath);
				if(_counters!=null)
					_counters.DoGlobalEvent(ValdazaCounter.EVT_LOAD_XML_FILE);
				
				VallaraValdazaPerfMonitor.IncrementLoadXmlFile(siteName);
				
				LoadResourceParserCB cb = new LoadResourceParserCB();
				cb.Parser=this;
				cb.ResourceFile=resourceFile;
				cb.ReloadMode =reloadMode;
				cb.LoadResource=loadResource;
				cb.LoadFile=loadFile;
				cb.SiteName=siteName;
				
				ParseDocumentNode(resourceFile,doc,cb);
				// The load count and the NeedsReload reset happen only after parsing succeeds. A
				// failure anywhere above is rethrown wrapped with the file path, leaving both
				// unchanged.
				resourceFile.IncLoadCount();
				resourceFile.NeedsReload=false;
			}
			catch(Exception e)
			{ throw new VallaraException(e,"error whle loading VALDAZA file : "+ localPath); }
		}
		
		public    void ParseDocumentNode(FileEntry resourceFile,XmlDocument doc,ValdazaResourceParserCB cb)
		{
			// A missing document or root element is reported as a resource without a file.
			if (doc == null || doc.DocumentElement == null)
				throw ErrorHelper.GetValdazaError(null,ResourceLocalizedStringsBase.ERR_RESOURCE_WITHOUT_FILE);

			// Only direct children of the root are scanned; each is a section or an include.
			XmlNode resourcesElt = doc.DocumentElement.FirstChild;
			
			for (XmlNode elt = resourcesElt ; elt != null ; elt = elt.NextSibling)
			{
				string eltName = "";
				string resType =null;
				eltName = elt.Name;	
				// The type is the text after the first colon. Nodes whose name has no colon, such
				// as text or comment nodes, get no type and are skipped.
				int p = eltName.IndexOf(":");
				if (p >= 0)
					resType = VallaraString.SubString(eltName,p + 1);

				if (resType != null)
				{
					if (resType.Equals(ValdazaResourceStrings.RESOURCE_INCLUDE))
					{
						string fileName =_getAttributeValue(elt.Attributes,ValdazaResourceStrings.ATTR_FILE);
						if (fileName == null)
							throw ErrorHelper.GetValdazaError(null,ResourceLocalizedStringsBase.ERR_FILE_ATTRIBUTE_MANDATORY,elt);
						cb.LocateIncludeNode(resourceFile,fileName);
					}
					else
					{
						// Drops the last character of the section type; for an element named
						// "x:abcs" the type goes from "abcs" to "abc". The shortened value is
						// passed along but, in _parseResourcesNode, each child's own name suffix
						// is what gets used.
						resType = VallaraString.SubString(resType,0,resType.Length-1);
						_parseResourcesNode(resourceFile,elt.FirstChild,resType,cb);
					}
				}
			}
		}
		
		/// <summary>
		/// Walks the sibling resource elements of one section. Each element's type is the text
		/// after the colon in its own name, and comment and text nodes are skipped.
		/// </summary>
		private void _parseResourcesNode(FileEntry resourceFile,XmlNode elt,string resType,ValdazaResourceParserCB cb)
		{
			while (elt != null)
			{
				string eltName=null;
				string eltType=null;
				
				eltName = elt.Name;				
				int p = eltName.IndexOf(":");
				if (p >= 0)
					eltType = VallaraString.SubString(eltName,p + 1);
					
				if(elt.NodeType != XmlNodeType.Comment && elt.NodeType !=XmlNodeType.Text)
					this._parseResourceNode(resourceFile,elt,eltType,cb);
			
				elt = elt.NextSibling;
			}
		}
		
		/// <summary>
		/// Resolves one resource element into either a chain load or an internal load. Its
		/// identifier comes from the name attribute, or from id when name is absent; with neither,
		/// it raises a missing-id error.
		/// </summary>
		private    void _parseResourceNode(FileEntry resourceFile,XmlNode elt,string resType,ValdazaResourceParserCB cb)
		{
			if (elt == null)
				return;
			
			string resId=null;
			XmlNamedNodeMap att = elt.Attributes;
			resId =_getAttributeValue(att,ValdazaResourceStrings.ATTR_NAME);
			if (resId == null)
				resId =_getAttributeValue(att,ValdazaResourceStrings.ATTR_ID);
			
			if (resId == null)
				throw ErrorHelper.GetValdazaError(null,ResourceLocalizedStringsBase.ERR_MISSING_ID,elt);
		
			string attRes=null;
			string lang =null;
			string device =null;
			string version =null;
			string themeName =null;
			string themeColor =null;
			
			attRes=_getAttributeValue(att,ValdazaResourceStrings.ATTR_RESOURCE);
			lang =_getAttributeValue(att,ValdazaResourceStrings.ATTR_LANGUAGE);
			device =_getAttributeValue(att,ValdazaResourceStrings.ATTR_DEVICE);
			version =_getAttributeValue(att,ValdazaResourceStrings.ATTR_VERSION);
			themeName =_getAttributeValue(att,ValdazaResourceStrings.ATTR_THEME_NAME);
			themeColor=_getAttributeValue(att,ValdazaResourceStrings.ATTR_THEME_COLOR);
			// Finds the child element that holds the resource body for this type, if there is one.
			XmlNode mainResNode = this._getMainResourceNode(elt.FirstChild,resType);
			
			// A resource needs either a body element or a resource attribute.
			if (mainResNode == null && attRes==null)
				throw ErrorHelper.GetValdazaError(null,ResourceLocalizedStringsBase.ERR_MISSING_DESC,elt);
			// The resource attribute wins even when a body exists. In that case the outer element,
			// not the body, goes to the chain loader as its main node.
			if(attRes != null)
				cb.LocateChainResourceHeader(resourceFile,attRes,resId,resType,elt,lang,device,version,themeName,themeColor);
			else
				cb.LocateInternalResourceHeader(resId,resType,elt,mainResNode,lang,device,version,themeName,themeColor);
		}
		
		/// <summary>
		/// Returns the first non-comment, non-text child that matches the type. A datasource type
		/// matches only the exact datasource tag; any other type matches by suffix, so type "abc"
		/// matches "p:abc". Returns null if nothing matches.
		/// </summary>
		private    XmlNode _getMainResourceNode(XmlNode elt,string pType)
		{
			while (elt != null)
			{
				string eltName=null;
				
				if(elt.NodeType != XmlNodeType.Comment && elt.NodeType !=XmlNodeType.Text)
				{
					eltName = elt.Name;
					string prefix="";
					
					if (pType .Equals(ValdazaResourceStrings.DATASOURCE_RESOURCE))
					{
						if (eltName.Equals(ValdazaResourceStrings.DATASOURCE_TAG))
							return elt;
					}
					else
					{
						int p = eltName.IndexOf(":");
						
						if (p >= 0)
							prefix = VallaraString.SubString(eltName,p + 1);
						if (pType.Equals(prefix))
							return elt;
					}
				}
				
				elt = elt.NextSibling;
			}
			
			return null;
		}
		
		
		/// <summary>
		/// Finds or creates the object for a resource variant. The descriptor is built from type
		/// and id, updated from the file entry, then overridden by any non-null variant values.
		/// siteName is used only when the descriptor still has no site.
		/// </summary>
		private ValdazaResource _getResourceFor(string id,string resType,FileEntry fileEntry,bool reloadMode,string language,
								string device,string version,string themeName,string themeColor,
								string siteName,VallaraSerializableObject.Factory sfactory)
		{
			ValdazaResource res=null;
			ValdazaResourceDescriptor resDescr=new ValdazaResourceDescriptor(resType,id);
		
			if(fileEntry!=null)
				resDescr.UpdateFromFile(fileEntry);


			if (language != null)
				resDescr.Locale=language;
			if (device != null)
				resDescr.Device=device;
			if (version != null)
				resDescr.Version=version;
			if (themeName != null)
				resDescr.ThemeName=themeName;
			if (themeColor != null)
				resDescr.ThemeColor=themeColor;
			
			if(resDescr.SiteName==null)
				resDescr.SiteName=siteName;
			if(_resourceManager!=null)
				res=_resourceManager.GetExactMatchResource(resDescr);
			if (res == null)
			{
				// New objects come from the type's factory and are registered with the manager
				// right away.
				res = (ValdazaResource)sfactory.CreateObject(null);
				_resourceManager.CreateObject(res);
			}
			else
			{
				// A duplicate is reported only in normal mode, with CheckResourceId on, and while
				// the existing resource has loaded at most once.
				if (!reloadMode && ValdazaEnvironment.CheckResourceId && res.LoadCount <= 1)
				{
					throw new VallaraException("Resource are not uniq : "+res.FullKey);
				}
			}
			return res;
		}
		
		public    ValdazaResource LoadChainResources(FileEntry parentFile,string chain,string id,string resType,XmlNode mainNode,bool reloadMode,
				   VallaraHashtable loadResource,string siteName,string language,string device,
				   string version,string themeName,string themeColor,VallaraHashtable loadFile)
		{
			// The locator splits the chain into a name and a location. An empty location, or the
			// file location, means loading from file entries.
			ValdazaResourceLocator locator=new ValdazaResourceLocator(chain);
			string name=locator.Name;
			string location=locator.Location;
			ValdazaResource resource=null;
			if (String.IsNullOrEmpty(location)||location.CompareTo(ValdazaResourceStrings.RESOURCE_FILE)==0)
			{
				// Returns the head of a linked list of file entries for this name and site; the
				// loop walks it through NextNode.
				FileEntry fileEntries =_resourceManager.FileManager.TryGetFileEntries(name,siteName);
				if (fileEntries == null)
				{
					// A missing file is an error only when the name is non-empty, is not the
					// literal "null", and a location was given; otherwise the method returns null.
					if(!String.IsNullOrEmpty(name)&& !name.Equals("null")&& !String.IsNullOrEmpty(location))
						throw new VallaraException(ResourceLocalizedStringsBase.ERR_MISSING_RESOURCE+name);
					else
						return null;
				}
				FileEntry fileEntry = fileEntries;
				ValdazaResource prevResource=null;
				for (;fileEntry != null ; fileEntry = (FileEntry)fileEntry.NextNode)
				{
					// In reload mode, entries already flagged MustBeLoad are skipped. Fresh clones
					// are always skipped.
					if(!reloadMode || !fileEntry.MustBeLoad)
					{
						if(!fileEntry.IsFreshClone)
						{
							if (!fileEntry.MustBeLoad)
							{
								fileEntry.MustBeLoad=true;
								fileEntry.IsChainResource=true;
							}
							if (parentFile != null)
								parentFile.AddInclude(name);
							
							// Always loads with reload mode off, whatever reloadMode says, and
							// shares the visited-file table.
							ValdazaResource curResource=LoadChainResource(fileEntry,chain,id,resType,mainNode,false,language,device,version,themeName,themeColor,loadFile);
							if(curResource!=null)
							{
								if (loadResource!=null)
									loadResource[curResource.Identifier]=curResource;
								
								// The first resource loaded from the list is the one returned.
								if(resource==null)
									resource=curResource;
								
								// Ordinary resources go into the manager cache. External
								// datasources are instead linked in file order through
								// SetNextNode.
								if (!resType.Equals(ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE))
								{
									if(_resourceManager!=null)
									{
										_resourceManager.AddResourceToCache(curResource);
										if(_resourceManager.LoaderMonitor!=null)
											_resourceManager.LoaderMonitor.LoadResource(curResource.Identifier + " "+curResource.SiteName+" "+curResource.VariantString);
									}
								}
								else
								{
									if (prevResource != null)
										prevResource.SetNextNode(curResource);
								}
							}
							// prevResource is updated even when the load returned null, so the
							// next resource is not linked to any earlier one.
							prevResource=curResource;
						}
					}
				}
			}
			else if(location.CompareTo(ValdazaResourceStrings.RESOURCE_URL)==0)
			{
				// Downloads the named URL synchronously as a string and stores the text as the
				// data source. Unlike the file branch, nothing here adds the result to
				// loadResource or to the cache.
				WebClient client=new WebClient();

				string praw = client.DownloadString(name);
				VallaraSerializableObject.Factory sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(resType);
				if (sfactory == null)
					throw new VallaraException("missing factory : "+resType);
				resource=_getResourceFor(id,resType,null,false,language,device,version,themeName,themeColor,siteName,sfactory);
				resource.ResourceType=resType;
				resource.SetDataSource(id,praw);
				if (id != null)
					resource.Name=id;
				resource.Chain=chain;
				if (themeColor != null)
					resource.ThemeColor=themeColor;
				if (themeName != null)
					resource.ThemeName=themeName;
				if (version != null)
					resource.Version=version;
				if (device != null)
					resource.Device=device;
				if (language != null)
					resource.Locale=language;
			}
			return resource;
		}
		
		/// <summary>
		/// Overload for one path. It uses an empty chain, no main node, no variants and no
		/// visited-file table, so the loaded-once check is skipped.
		/// </summary>
		public    ValdazaResource LoadChainResource(string path,string id,string resType)
		{
			FileEntry fileEntry = new FileEntry(path, null);
			return LoadChainResource(fileEntry,"",id,resType,null,false,null,null,null,null,null,null);
		}
		
		/// <summary>
		/// Loads one resource from a file entry. The entry's resource list is cleared first so it
		/// holds only what this load adds. The result is null when the path was already loaded in
		/// this pass or ShouldLoad declines.
		/// </summary>
		public    ValdazaResource LoadChainResource(FileEntry fileEntry,string chain,string id,string resType,XmlNode mainNode,bool reloadMode,string language,
				   string device,string version,string themeName,string themeColor,VallaraHashtable loadFile)
		{
			string localPath = fileEntry.LocalPath;
			try
			{
				fileEntry.UpdateLastLoadStamp();
				fileEntry.CleanResourceList();
				
				if(loadFile!=null)
				{
					if (loadFile[localPath] != null)
						return null;
					loadFile[localPath]=VallaraBoolean.True;
				}
				ValdazaResource resource=null;


				VallaraSerializableObject.Factory sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(resType);
				if (sfactory == null)
					throw new VallaraException("missing factory : "+resType);
				// A null site name is passed, so the descriptor's site comes from the file entry.
				resource=_getResourceFor(id,resType,fileEntry,reloadMode,language,device,version,themeName,themeColor,null,sfactory);
				if(!_resourceManager.ShouldLoad(resource,fileEntry.SiteName))
				{
					return null;
				}
				// On a repeat load, a missing chain, id or type falls back to the value stored on
				// the existing resource.
				bool firstTimeLoad=(resource.LoadCount==0);
				object rawres=null;
				string fileName=null;
				if (!firstTimeLoad)
				{
					if (chain == null)
						chain=resource.Chain;
					if (id == null)
						id=resource.GetId(null);
					if (resType == null)
						resType=resource.ResourceType;				
				}
				fileEntry.MustBeLoad=true;
				fileName=fileEntry.LocalPath;
				// External datasources come back as text; every other type comes back as an
				// XmlDocument.
				rawres =_getFileResource(fileEntry.SiteName,resType,fileName);
				// Reload runs before any attributes are read into the object.
				resource.Reload();
				resource.ResourceType=resType;
				if (mainNode != null)
				{
					this._readFromXmlElement ( sfactory,null,null,resource,(XmlElement)mainNode,false);
					_setFilePositionInfo(resource,mainNode);
				}
				resource.Name = id;
				
				// For a non-datasource XML file, the root element's attributes are read with
				// ignoreNullValue true and its children become the element tree. A datasource type
				// instead keeps the whole document as its data source.
				if (rawres is XmlDocument  && !resType.Equals(ValdazaResourceStrings.DATASOURCE_RESOURCE))
				{
					XmlDocument doc = (XmlDocument)rawres;
					XmlElement resourceElt=doc.DocumentElement;
					XmlNamedNodeMap attributes=resourceElt.Attributes;
					this. _readFromXmlElement ( sfactory,null,null,resource,resourceElt,true);
					resource.Resource=null;
					_setFilePositionInfo(resource,resourceElt);
					// The root's name or id becomes the resource name only when id is null,
					// because id is applied again afterwards.
					string name=_getAttributeValue(attributes,ValdazaResourceStrings.ATTR_NAME);
					if (name == null)
						name=_getAttributeValue(attributes,ValdazaResourceStrings.ATTR_ID);
					if (name != null)
						resource.Name=name;
					// With delayed loading on, child elements are not built now; the resource is
					// only marked DelayLoad.
					if (ValdazaEnvironment.DelayedLoadEnabled)
					{
						resource.DelayLoad=true;
					}
					else
						_loadResourceChilds(resource,resource,resType,resourceElt.FirstChild,resourceElt);
					
				}
				else
					resource.SetDataSource(id,rawres);
				if (id != null)
					resource.Name=id;

				resource.ValdazaResourceDescriptor.SiteName=fileEntry.SiteName;
				resource.FileEntry=fileEntry;
				resource.Chain=chain;


				if (themeColor != null)
					resource.ThemeColor=themeColor;
				if (themeName != null)
					resource.ThemeName=themeName;
				if (version != null)
					resource.Version=version;
				if (device != null)
					resource.Device=device;
				if (language != null)
					resource.Locale=language;
				
				// External datasources are exempt from the manager's uniqueness check, matching
				// their exclusion from the cache.
				if (_resourceManager != null && !(resType.Equals(ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE)))
					_resourceManager.CheckResourceUniq(resource);
				
				// Records on the file entry that it backs this chain resource, so it can find the
				// resource later.
				fileEntry.IsChainResource    = true;
				fileEntry.ChainResource	   =resource;
				fileEntry.NeedsReload	   = false;
				fileEntry.AddResource (resource);
				fileEntry.IncLoadCount();
				return resource;
			}
			catch (Exception e)
			{ throw new VallaraException(e,"error whle loading chain file : "+localPath); }
		}
		
		/// <summary>
		/// Builds a resource defined inside a resource file. fileEntry must be non-null, since its
		/// SiteName is read without a check.
		/// </summary>
		private ValdazaResource _loadInternalResource(string id,string resType,FileEntry fileEntry,XmlNode mainNode,XmlNode resNode,bool reloadMode,
				   string language,string device,string version,string themeName,string themeColor)
		{
			ValdazaResource resource=null;

			
			VallaraSerializableObject.Factory sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(resType);
			if (sfactory == null)
				throw new VallaraException("missing factory : "+resType);
			resource=_getResourceFor(id,resType,fileEntry,reloadMode,language,device,version,themeName,themeColor,null,sfactory);
			if(!_resourceManager.ShouldLoad(resource,fileEntry.SiteName))
			{
				return null;
			}
			if (resource == null)
				throw ErrorHelper.GetValdazaError(null,"internal error in ValdazaErrorParser");		
			
			// Only a first load adds the resource to the file entry and the cache. A reload
			// updates the same object in place and registers nothing again.
			bool firstTimeLoad=(resource.LoadCount==0);
			resource.ResourceType=resType;
			resource.FileEntry=fileEntry;
			
			if (mainNode != null)
			{
				// The outer element's attributes are read with ignoreNullValue true. Here Reload
				// runs after this read, unlike the chain path where it runs before.
				_readFromXmlElement(sfactory,null,null,resource,(XmlElement)mainNode,true);
				_setFilePositionInfo(resource,mainNode);
			}
			resource.Name=id;
			resource.ValdazaResourceDescriptor.SiteName=fileEntry.SiteName;
			resource.Reload();
			if (themeColor != null)
				resource.ThemeColor=themeColor;
			
			if (themeName != null)
				resource.ThemeName=themeName;
			if (version != null)
				resource.Version=version;

			if (device != null)
				resource.Device=device;

			if (language != null)
				resource.Locale=language;
			
			// The body element is read and its children become the element tree. For a datasource
			// type the body node itself, possibly null, is stored as the data source.
			if (resNode != null && !resType.Equals(ValdazaResourceStrings.DATASOURCE_RESOURCE))
			{
				_readFromXmlElement(sfactory,null,null,resource,(XmlElement)resNode,true);
				_setFilePositionInfo(resource,resNode);
				if (ValdazaEnvironment.DelayedLoadEnabled)
				{
					resource.DelayLoad=true;
				}
				else
					this._loadResourceChilds(resource,resource,resType,resNode.FirstChild,resNode);
				
			}
			else
				resource.SetDataSource(id,resNode);
			
			if(firstTimeLoad)
			{
				fileEntry.AddResource(resource);
				if(_resourceManager!=null)
				{
					_resourceManager.AddResourceToCache(resource);
					if (_resourceManager.LoaderMonitor != null)
						_resourceManager.LoaderMonitor.LoadResource(resource.Identifier + " "+resource.SiteName+ " "+resource.VariantString);
				}
			}
			// Uniqueness is checked on every load, not only the first.
			if (_resourceManager != null)
				_resourceManager.CheckResourceUniq(resource);
			
			return resource;
		}
		
		/// <summary>
		/// Public entry that builds a resource's element tree from XML nodes, running the same
		/// logic as the private method.
		/// </summary>
		public    void LoadResourceChilds(ValdazaResource parentResource,ValdazaElement parentElement,string currentResType,XmlNode currentNode,XmlNode parentNode)
		{
			this._loadResourceChilds(parentResource,parentElement,currentResType,currentNode,parentNode);
		}
		
		/// <summary>
		/// LoadChilds is called once on the resource before the recursive walk; the recursion
		/// itself never calls it again.
		/// </summary>
		private    void _loadResourceChilds(ValdazaResource parentResource,ValdazaElement parentElement,string currentResType,XmlNode currentNode,XmlNode parentNode)
		{
			if (parentResource != null)
			{
				parentResource.LoadChilds();
			}
			_loadResourceChildsRec(parentResource,parentElement,currentResType,currentNode,parentNode);
		}

		/// <summary>
		/// Builds the element tree for one level of sibling nodes and recurses into element
		/// children. Each element name must contain a colon, or a bad-format error is raised.
		/// </summary>
		private    void _loadResourceChildsRec(ValdazaResource parentResource,ValdazaElement parentElement,string currentResType,XmlNode currentNode,XmlNode parentNode)
		{
			while	(currentNode != null)
			{
				string eltName=null;
				string eltPrefix=null;
				string eltType=null;
				
				eltName = currentNode.Name;
				
				if(currentNode.NodeType != XmlNodeType.Comment && currentNode.NodeType != XmlNodeType.Text)
				{
					int p=eltName.IndexOf(":");

					if (p < 0)
					{
						throw ErrorHelper.GetValdazaError(null,ResourceLocalizedStringsBase.ERR_BAD_FORMAT,currentNode);
					}
					eltPrefix = VallaraString.SubString(eltName,0,p);
					eltType = VallaraString.SubString(eltName,p + 1);
					
					bool inlineResource=false;
					// Elements whose prefix matches the current resource type's ResourcePrefix
					// become child elements. Any other prefix marks an inline resource, which is
					// attached to the parent element instead.
					string expectedPrefix =_world.GetResourceFactory(currentResType).ResourcePrefix;

					if (expectedPrefix == null)
						throw new VallaraException("internal error");
					if (!expectedPrefix.Equals(eltPrefix))
						inlineResource=true;
					if(inlineResource)
					{
						this._loadInlineResource(parentElement,eltName,eltPrefix,eltType,currentNode);
					}
					else
					{
						ValdazaElement elt=null;
						elt=this._loadResourceChild(parentResource,parentElement,eltPrefix,eltType,currentNode);
						// Recursion keeps the same resource type, so a nested element's prefix is
						// always compared with that type's prefix.
						_loadResourceChildsRec(parentResource,elt,currentResType,currentNode.FirstChild,currentNode);
					}
				}
				else if (currentNode.NodeType != XmlNodeType.Comment)
				{
					// A text node with non-blank content becomes the parent's data source. That is
					// allowed only when the parent is a ValdazaRenderChainedElement; otherwise a
					// bad-datasource error is raised.
					string value=currentNode.Value;
					ValdazaServer.DisplayValdazaStateLn("load a text node:" + value);
					if (value != null)
					{
						value=value.Trim();
						if (value.Length > 0)
						{
							if (parentElement != null && !(parentElement is ValdazaRenderChainedElement))
								throw ErrorHelper.GetValdazaError(null,VallaraString.Format(ResourceLocalizedStringsBase.ERR_BAD_DATASOURCE,value),parentNode);
							ValdazaRenderChainedElement chainElement = (ValdazaRenderChainedElement)parentElement;
							chainElement.SetDataSource(value);
						}
					}
				}
				currentNode = currentNode.NextSibling;
			}		
			// Children are frozen once the whole level is processed. Deeper levels finish first,
			// so they are frozen before their parents.
			if (parentElement != null)
				parentElement.FreezeChildren();
		}
		
		/// <summary>
		/// Creates one child element from its factory, keyed "prefix:type"; a type of "element" is
		/// treated as "styleElement". An element without a name or id gets an automatic id, and an
		/// explicit id is reported through UpdateAutoId.
		/// </summary>
		private    ValdazaElement _loadResourceChild(ValdazaResource parentResource,ValdazaElement parentElement,string eltPrefix,
											 string eltType,XmlNode currentNode)
		{
			object celt=null;
			if (eltType.Equals("element"))
				eltType="styleElement";
			
			ValdazaElement elt = null;

			VallaraSerializableObject.Factory sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(eltPrefix + ":"+eltType);
			if (sfactory == null)
				throw new VallaraException("missing factory:"+eltPrefix + ":"+eltType);

			celt=sfactory.CreateObject(null);
			elt=(ValdazaElement)celt;

			_resourceManager.CreateObject(elt);
			XmlNamedNodeMap att = currentNode.Attributes;
			string id=_getAttributeValue(att,ValdazaResourceStrings.ATTR_NAME);
			if (id == null)
				id=_getAttributeValue(att,ValdazaResourceStrings.ATTR_ID);
			if (String.IsNullOrEmpty(id)&& _resourceManager != null)
				id=_resourceManager.GetAutoId(elt);
			else
				_resourceManager.UpdateAutoId(id, elt);

			if (parentResource != null)
				parentResource.CheckNameUniq(id);
			elt.Parent=parentElement;
			
			// Attributes are read before the id is applied as the name, so the final name is the
			// resolved id.
			this._readFromXmlElement ( sfactory,null,null,elt,(XmlElement)currentNode,false);
			_setFilePositionInfo(elt,currentNode);
			elt.Name = id;
			parentElement.AddChildElement(elt);
			return elt;
		}

		/// <summary>
		/// Creates a resource nested inside another resource's element and hands it to the parent
		/// through SetResource. The prefix is trimmed after its first hyphen, so "a-b" becomes "b".
		/// </summary>
		private    void _loadInlineResource(ValdazaElement parentElement,string elementName,string elementPrefix, string elementType,XmlNode node)
		{
			ValdazaElement elt=null;
			ValdazaResource resource=null;
			string eltPrefix=elementPrefix;
			int i=eltPrefix.IndexOf("-");
			if (i >= 0)
				eltPrefix=VallaraString.SubString(eltPrefix,i + 1);

			if (elementType.Equals("element"))
				elementType="styleElement";
			
			VallaraSerializableObject.Factory sfactory=null;

			// Looks up the factory in three steps: the full original name, then the trimmed
			// prefix, then the type alone. If all three fail, it raises a missing-factory error.
			sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(elementPrefix+":"+elementType);
			if (sfactory == null)
				sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(eltPrefix);
			if (sfactory == null)
				sfactory=(VallaraSerializableObject.Factory)_world.LookupDomain(elementType);
			if (sfactory == null)
				throw new VallaraException("missing factory : "+eltPrefix);

			elt = (ValdazaElement)sfactory.CreateObject(null);
			
			_resourceManager.CreateObject(elt);
			XmlNamedNodeMap att = node.Attributes;
			string id=_getAttributeValue(att,ValdazaResourceStrings.ATTR_NAME);
			if (id == null)
				id=_getAttributeValue(att,ValdazaResourceStrings.ATTR_ID);
			if (String.IsNullOrEmpty(id)&&_resourceManager != null)
				id=_resourceManager.GetAutoId(elt);
			else
				_resourceManager.UpdateAutoId(id, elt);
			elt.Parent=parentElement;

			this._readFromXmlElement ( sfactory,null,null,elt,(XmlElement)node,false);
			_setFilePositionInfo(elt,node);
			elt.Name = id;
			
			if (elt is ValdazaResource)
				resource=(ValdazaResource)elt;
			
			// The inline element's children are loaded with the trimmed prefix as their resource
			// type. The resource argument is null when the created element is not a
			// ValdazaResource.
			_loadResourceChilds(resource,elt,eltPrefix,node.FirstChild,node);
			
			if(resource!=null && _resourceManager != null)
				_resourceManager.CheckResourceUniq(resource);
			
			// The parent must be a ValdazaRenderChainedElement; only such a parent can hold the
			// inline resource.
			if(!(parentElement is ValdazaRenderChainedElement))
				throw ErrorHelper.GetValdazaError(null,VallaraString.Format(ResourceLocalizedStringsBase.ERR_CANT_INIT,parentElement.Identifier),node);
			ValdazaRenderChainedElement chainElt = (ValdazaRenderChainedElement)parentElement;
			chainElt.SetResource(elt);
			
		}
		
		
		// Public properties
		
		public 	XmlConversionHandler XmlConversionHandler
		{
			// Replaces the converter chosen by the constructor; a null value turns conversion off.
			set { _xmlConversionHandler=value; }
		}

		
		/// <summary>
		/// Every element read in this class goes through here. The converter changes the XmlElement
		/// in place before the factory fills the object from it. Factory errors are rethrown with
		/// the element attached for position reporting.
		/// </summary>
		public	void _readFromXmlElement(VallaraSerializableObject.Factory factory,VallaraBaseWorld world, Object parent, VallaraSerializableObject obj, XmlElement elt, bool ignoreNullValue)
		{
			if(_xmlConversionHandler!=null)
				_xmlConversionHandler.Convert(elt);
			try
			{
				factory.ReadFromXmlElement(world,parent,obj,elt,ignoreNullValue);
			}
			catch (Exception e)
			{
				throw ErrorHelper.GetValdazaError(e,"Error while reading XMl element",elt);
			}
		}
		
		
		
		/// <summary>
		/// Loads a chain file's contents. External datasources are read as text with
		/// Encoding.Default, after the server event handler, when one exists, has a chance to
		/// replace the file name. Every other type is parsed as XML with the shared NameTable.
		/// </summary>
		private    Object _getFileResource(string siteName,string resType,string fileName)
		{
			bool isXml=true;
			if (resType.Equals(ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE))
				isXml=false;
			if (!isXml)
			{
				if(_counters!=null)
					_counters.DoGlobalEvent(ValdazaCounter.EVT_LOAD_TEXT_FILE);
				VallaraValdazaPerfMonitor.IncrementLoadTextFile(siteName);
				if (this._resourceManager.Server.EventHandler != null)
					fileName=_resourceManager.Server.EventHandler.LoadExternalFile(fileName);
				return VallaraFile.LoadText(fileName,Encoding.Default);
			}
			else
			{
				if(_counters!=null)
					_counters.DoGlobalEvent(ValdazaCounter.EVT_LOAD_XML_FILE);
				VallaraValdazaPerfMonitor.IncrementLoadXmlFile(siteName);
				XmlDocument doc = VallaraFile.LoadXmlDocument(fileName,_resourceManager.NameTable);
				if(ValdazaEnvironment.KeepFilePos)
					VallaraXml.FillLineNumberCache(doc,fileName);
				return doc;
			}
		}
		
		/// <summary>
		/// Returns null when the attribute is absent; a present value goes through MakeString.
		/// </summary>
		private    String _getAttributeValue(XmlNamedNodeMap att,string attName)
		{
			var attItem = att.GetNamedItem(attName);
			if (attItem != null)
				return ValdazaElement.MakeString(attItem.Value);
			return null;
		}
		
		/// <summary>
		/// Does nothing unless file positions are kept. The position is taken from the node, using
		/// the line cache filled when the file was loaded.
		/// </summary>
		private void _setFilePositionInfo(ValdazaElement elt,XmlNode currentNode)
		{
			if(!ValdazaEnvironment.KeepFilePos)
				return;
			ValdazaFilePosition pos=new ValdazaFilePosition();
			pos.InitFromNode(currentNode);
			elt.FilePosition=pos;
		}
		
		// Private fields --

		private ValdazaResourceManager  _resourceManager;
		/// <summary>
		/// Source of every factory lookup by type name.
		/// </summary>
		private ValdazaWorld  _world;
		/// <summary>
		/// Null means elements reach the factories unconverted.
		/// </summary>
		private XmlConversionHandler _xmlConversionHandler;
		/// <summary>
		/// Taken from the manager; null when built from a world alone.
		/// </summary>
		private ValdazaCounter _counters;
	}
}
