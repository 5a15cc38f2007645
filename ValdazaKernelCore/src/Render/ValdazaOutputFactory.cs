/*
 * Adds a device name to ValdazaFactory. The name comes from a constructor argument, is copied from
 * another factory, or is null by default, and Device can replace it later.
 */
using System;
using System.Text;
using Valdaza.Kernel.Core.Core;

namespace Valdaza.Kernel.Core.Render
{

	public sealed class ValdazaOutputFactory : ValdazaFactory
	{
		private String _device;

		public ValdazaOutputFactory(ValdazaOutputFactory factory) : base(factory)
		{
			this._device = factory._device;
		}

		public ValdazaOutputFactory(String device, String packagePath, String classPrefix ) : base(packagePath,classPrefix)
		{
			this._device = device;
		}

		public ValdazaOutputFactory() : base()
		{
			_device = null;
		}



		public override String ToString()
		{
			StringBuilder buff = new StringBuilder();
			buff.Append("device              : ");
			// A null device appends nothing, which leaves the label followed by a newline.
			buff.Append(this._device);
			buff.Append("\n");
			return buff.ToString();
		}

		public String Device
		{
			get 
			{
				return _device;
			}
			set 
			{
				_device = value;
			}
		}

	}
}
