namespace Valdaza.Kernel.Core.Render
{
	/// <summary>
	/// A layout of an output device ("Device&lt;name&gt;layout" in the device's package); the
	/// render engine keeps one per device and layout name.
	/// </summary>
	public interface IBaseDeviceLayout
	{
	}
}
