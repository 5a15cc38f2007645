using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.ResourceManager
{
	using FileEntry = Valdaza.Kernel.Core.FileManager.FileEntry;

	/// <summary>
	/// Summary description for IResourceManagerExtender.
	/// </summary>
	public abstract class IResourceManagerExtender : Valdaza.Kernel.Core.CoreInterface.IEngineExtender
	{
		/// <summary>
		/// called at the beginning of the resource manager
		/// </summary>
		public abstract void Init(ValdazaResourceManager rm);

		/// <summary>
		/// called at the end of the master init
		/// </summary>
		public abstract void EndMasterInit();

		/// <summary>
		/// Load a *.sxr file
		/// </summary>
		public abstract bool LoadResourcesFile(
			FileEntry resourceFile,
			bool reloadMode,
			VallaraHashtable loadResource,
			VallaraHashtable loadFile,
			String siteName);
	}
}
