/*
 * Holds meta-model version numbers and a name, with a manager that returns them for a given world.
 */
namespace Valdera.Kernel.Meta.Information
{
	public interface IVallaraInformation
	{
		int BizlogMetaModelVersion {get;set;}
		int FrameworkMetaModelVersion {get;set;}

		string BizlogMetaModelName { get; }
	}

	public interface IVallaraInformationManager
	{
		IVallaraInformation GetInformation(VallaraBaseWorld world);
	}
}
