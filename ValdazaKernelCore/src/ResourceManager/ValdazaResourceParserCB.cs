/*
 * Declares callbacks that a resource parser invokes as it finds resource headers and include
 * nodes. The two header callbacks both pass a resource id and type plus the language, device,
 * version, theme name and theme colour values, and differ in where the header came from.
 */
namespace Valdaza.Kernel.Core.ResourceManager {
	using System.Xml;
	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Collections;
	using Valdera.Kernel.Expressions;
	using Valdaza.Kernel.Core.Resource;
	using Valdaza.Kernel.Core.FileManager;
    using Valdaza.Kernel.Core.Connector;
    using Valdaza.Kernel.Core.Server;
	
	/// <summary>
	/// Summary description for ValdazaResourceParserCB.
	/// </summary>
    public interface ValdazaResourceParserCB
    {
        /// <summary>
        /// Receives a header found in a chain: it gets the FileEntry it was read from, the chain
        /// name and the header's XmlNode.
        /// </summary>
        void LocateChainResourceHeader(FileEntry resourceFile,
                                        string chain, string id,
                                        string resType, XmlNode elt,
                                        string language,
                                        string device,
                                        string version,
                                        string themeName, string themeColor);
                                        
        /// <summary>
        /// Receives a header for an internal resource: no FileEntry or chain is passed, but two
        /// nodes are, the header element elt and eltRes.
        /// </summary>
        void LocateInternalResourceHeader(string id,
                                                string resType,
                                                XmlNode elt, XmlNode eltRes,
                                                string language,
                                                string device,
                                                string version,
                                                string themeName,
                                                string themeColor);
                                                
        /// <summary>
        /// Receives an include found in resourceFile, with the included file's name as written.
        /// </summary>
        void LocateIncludeNode(FileEntry resourceFile, string fileName);
    }
}
