namespace Valdera.Kernel.Meta.AppFabric
{
	/// <summary>
	/// Marks an object stored as a value in the distributed cache (it must be serializable).
	/// </summary>
	public interface IPrinoraAppFabricSerializationInfo
	{
	}
}
