/*
 * A named plugin that is initialized and creates storages from storage properties.
 */
using Sage.Common.Tools.Plugins;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.VFile
{
	public interface IPrinoraVFileProvider : ISctPlugin
	{
		string				    ProviderName { get; }

		IPrinoraVFileStorage		CreateStorage(PrinoraVFileStorageProperties storageInfos);

		void Initialize();
	}
}
