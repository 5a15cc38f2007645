/*
 * Manages IIS virtual directories through System.DirectoryServices, starting from the local W3SVC
 * root. GetWebSite picks a site by its id name or its ServerComment. Remove and
 * CreateVirtualDirectory strip the slashes around the virtual path and walk its parent segments
 * from the site's Root entry with _searchEntry, which adds any missing segment as an
 * IIsWebDirectory. They then remove or add the last segment and commit the changes. Creation
 * throws when the leaf already exists, either as a web directory or as a virtual directory.
 */
using System;
using System.DirectoryServices;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Util
{
	public class VallaraIISHelper
	{
		public static int CreateVirtualWEB(string webName, string webFolderPath)
		{
			throw new VallaraException("NIY");
		}
		public static void RemoveVirtualDirectory(string webName, string virtualPath)
		{
			DirectoryEntry webServerEntry = GetWebSite(webName);
			// When the site is not found, the failure is logged and the method returns without
			// throwing.
			if(webServerEntry==null || webServerEntry.Children==null)
			{
				VallaraLog.Error("RemoveVirtualDirectory", "Cannot get DirectoryEntry GetWebSite(webName = " + webName + ")  virtualPath = " + virtualPath + " - webServerEntry.Children 'Root' 'IIsWebVirtualDir' = " + webServerEntry);
				return;
			}
			DirectoryEntry rootWebServerEntry = webServerEntry.Children.Find("Root", "IIsWebVirtualDir");

			// Leading and trailing slashes are removed, so "/a/b/" becomes "a/b".
			if ( virtualPath.StartsWith("/") )
			{
				virtualPath = virtualPath.Substring(1);
			}
			if ( virtualPath.EndsWith("/") )
			{
				virtualPath = virtualPath.Substring(0, virtualPath.Length-1);
			}
			
			int indexSep = virtualPath.LastIndexOf("/");
			// For "a/b", the parent "a" is resolved, and created if missing, then the child "b" is
			// removed from it. A path with no slash is removed directly from Root.
			if (indexSep > 0)
			{
				string parentPath = virtualPath.Substring(0, indexSep);
				string path = virtualPath.Substring(indexSep+1);
				DirectoryEntry parentEntry = _searchEntry(rootWebServerEntry, parentPath);
				DirectoryEntries parentEntries = parentEntry.Children;
				DirectoryEntry entry = _searchEntry(parentEntry, path);
				parentEntries.Remove(entry);
				VallaraLog.Debug("Remove virtual dir : " + entry.Path);
			}
			else
			{
				DirectoryEntries subEntries = rootWebServerEntry.Children;
				DirectoryEntry entry = _searchEntry(rootWebServerEntry, virtualPath);
				subEntries.Remove(entry);
				VallaraLog.Debug("Remove virtual dir : " + entry.Path);
			}
			// Removals are persisted by committing the site entry.
			webServerEntry.CommitChanges();
		}
		public static void CreateVirtualDirectory(string webName, string virtualPath, string virtualFolderPath, bool aspVirtualDir)
		{
			// This overload isolates the application by default.
			CreateVirtualDirectory(webName, virtualPath, virtualFolderPath, aspVirtualDir, true);
		}
		public static void CreateVirtualDirectory(string webName, string virtualPath, string virtualFolderPath, bool aspVirtualDir, bool isolateApp)
		{
			DirectoryEntry webServerEntry = GetWebSite(webName);
			if(webServerEntry==null || webServerEntry.Children==null)
			{
				VallaraLog.Debug("Error in RemoveVirtualDirectory : webServerEntry null" +
					"GetWebSite(webName = " + webName + ") virtualPath = " + virtualPath + " virtualFolderPath = " + virtualFolderPath + " aspVirtualDir = " + aspVirtualDir + " - webServerEntry.Children 'Root' 'IIsWebVirtualDir' = " + webServerEntry);
				return;
			}
			DirectoryEntry rootWebServerEntry = webServerEntry.Children.Find("Root", "IIsWebVirtualDir");
			CreateVirtualDirectory(webServerEntry, rootWebServerEntry, virtualPath, virtualFolderPath, aspVirtualDir, isolateApp);
		}
		public static void CreateVirtualDirectory(DirectoryEntry webServerEntry, DirectoryEntry rootWebServerEntry, string virtualPath, string virtualFolderPath, bool aspVirtualDir, bool isolateApp)
		{
			if ( virtualPath.StartsWith("/") )
			{
				virtualPath = virtualPath.Substring(1);
			}
			if ( virtualPath.EndsWith("/") )
			{
				virtualPath = virtualPath.Substring(0, virtualPath.Length-1);
			}
			
			string newDirName = virtualPath;
			DirectoryEntry targetEntry = rootWebServerEntry;

			int indexSep = virtualPath.LastIndexOf("/");
			// Splits at the last slash: for "a/b/c" the parent path "a/b" is resolved or created,
			// and "c" becomes the new directory name.
			if ( indexSep >= 0 ) 
			{	
				targetEntry = _searchEntry(rootWebServerEntry, virtualPath.Substring(0, indexSep));
				newDirName = virtualPath.Substring(indexSep+1);
			}

			//get the location of the root
			string rootPath = webServerEntry.Path;
			int index = rootPath.IndexOf("W3SVC");
			// For a site path ending in ".../W3SVC/1" and virtual path "a/b", this gives
			// "/LM/W3SVC/1/Root/a/b", which is used as AppRoot.
			rootPath = "/LM/" + rootPath.Substring(index) + "/Root/" + virtualPath;
			
			// now create a folder within the wwwroot
			DirectoryEntry dirEntry = _findEntry(targetEntry, newDirName , "IISWebDirectory");
			if (dirEntry == null)
			{
				dirEntry = _findEntry(targetEntry, newDirName , "IISWebVirtualDir");
				if (dirEntry == null)
				{
					dirEntry = _addEntry(targetEntry, newDirName, "IISWebVirtualDir");
					
					// The ASP branch also enables script access and, when isolateApp is set, makes
					// the directory an application named after its last segment.
					if (aspVirtualDir)
					{
						dirEntry.Properties ["AccessFlags"][0] = 513;
						dirEntry.Properties ["AccessScript"][0] = true;
						if (isolateApp)
						{
							dirEntry.Properties["AppFriendlyName"][0] = newDirName;
							dirEntry.Properties["AppIsolated"][0] = 2;
							dirEntry.Properties["AppRoot"][0] = rootPath;
						}
						dirEntry.Properties ["Path"][0] = virtualFolderPath;
					}
					else
				
					{
						dirEntry.Properties ["AccessFlags"][0] = 1;
						dirEntry.Properties ["Path"][0] = virtualFolderPath;
					}
					// The new entry, its parent and the site are each committed, in that order.
					dirEntry.CommitChanges();
					targetEntry.CommitChanges();
					webServerEntry.CommitChanges();
				}
				else
				{
					throw new VallaraException("CreateVirtualDirectory fail, the path : " + virtualPath + " already exists as a virtual dir");
				}
			}
			else
			{
				throw new VallaraException("CreateVirtualDirectory fail, the path : " + virtualPath + " already exists as a standard dir");
			}
		}
		public static int CreateApplicationPool(string appPoolName)
		{
			return -1;
		}
		/// <summary>
		/// Walks vPath one segment at a time. Each segment missing under the current entry is added
		/// as an IIsWebDirectory and its parent is committed at once, so later segments can be
		/// found under it. Returns the deepest entry reached.
		/// </summary>
		private static DirectoryEntry _searchEntry(DirectoryEntry rootEntry, string vPath)
		{
			DirectoryEntry retVal = rootEntry;
			while (vPath != null)
			{
				DirectoryEntry parentEntry = retVal;
				string searchName = null;
				int indexSep = vPath.IndexOf("/");
				if ( indexSep >= 0 ) 
				{
					searchName = vPath.Substring(0, indexSep);
					vPath = vPath.Substring(indexSep+1);
					
				}
				else
				{
					searchName = vPath;
					vPath = null;	
				}
				
				retVal = _findEntry(retVal, searchName);
				if (retVal == null)
				{
					DirectoryEntry newEntry = _addEntry(parentEntry, searchName, "IIsWebDirectory");
					parentEntry.CommitChanges();
					retVal = newEntry;
					
				}
			}
			return retVal;
		}

		/// <summary>
		/// Looks first for a virtual directory of that name, then for any child whose name matches
		/// regardless of case. Returns null when neither exists.
		/// </summary>
		private static DirectoryEntry _findEntry(DirectoryEntry entry, string searchName)
		{
			if(entry.Children==null)
				return null;
			DirectoryEntry retVal = _findEntry(entry, searchName, "IIsWebVirtualDir");
			if (retVal != null)
				return retVal;
			foreach (DirectoryEntry child in entry.Children)
			{
				if (child.Name.Equals(searchName, StringComparison.InvariantCultureIgnoreCase))
				{
					return child;
				}
			}
			return null;
		}
		public static DirectoryEntry GetWebSite(string webName)
		{
			DirectoryEntry rootEntry = _getRootEntry();
			
			// Backward compatibility: 1 corresponds to the first site
			if (webName == null || webName.Equals("default", StringComparison.InvariantCultureIgnoreCase) || webName.Equals("localhost", StringComparison.InvariantCultureIgnoreCase)) 
				webName = "1";

			foreach (DirectoryEntry child in rootEntry.Children)
			{
				// Only IIsWebServer children are considered; a match is taken on either the site's
				// name or its ServerComment, ignoring case.
				if(!child.SchemaClassName.Equals("IIsWebServer"))
				{
					continue;
				}
				PropertyValueCollection props = child.Properties["ServerComment"];
				string serverComment = "";
	  	
				if(props.Count != 0)
				{
					serverComment = (string) props[0];
				}
				if(child.Name.Equals(webName, StringComparison.InvariantCultureIgnoreCase)) return child;
				if(serverComment.Equals(webName, StringComparison.InvariantCultureIgnoreCase)) return child;
			}
			return null;
		}

		private static DirectoryEntry _getRootEntry()
		{
			//Get the IIS server and get a list of all the web sites on the server.
			DirectoryEntry rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
			string schema = rootEntry.SchemaClassName;
			// A root whose schema is not IIsWebService stops every operation with an exception.
			if(schema == null || !schema.Equals("IIsWebService"))
			{
				throw(new VallaraException("Something seems to be wrong with your IIS Server, please verify your IIS installation."));
			}
			return rootEntry;
		}
		private static DirectoryEntry _addEntry(DirectoryEntry parentEntry, string addName, string addSchema)
		{
			DirectoryEntries entries = parentEntry.Children;
			return entries.Add(addName,addSchema);
		}
		private static DirectoryEntry _findEntry(DirectoryEntry parentEntry, string searchName, string schemaName)
		{
			DirectoryEntries entries = parentEntry.Children;
			// Any exception from Find is treated as "not found" and returns null.
			try
			{
				return entries.Find (searchName, schemaName);
			}
			catch(Exception)
			{
				return null;
			}
			
		}
	}
}
