namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// A process (service) that a manager object runs for its model; the model interfaces of the
	/// processes derive from it.
	/// </summary>
	public interface IProcess
	{
	}
}
