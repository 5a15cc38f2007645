
/*
 * Two integer return codes as static readonly fields: RET_DEFAULT is 0 and RET_STOP_RENDER is 1.
 */
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Core.Render
{
	public class ILayoutManagerRetCodeEnum
	{
		public static readonly int RET_DEFAULT = 0;
		public static readonly int RET_STOP_RENDER = 1;

		public ILayoutManagerRetCodeEnum()
		{
		}
	}
}
