/*
 * Handler signature that receives a modified base-object factory.
 */
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Proxy.Observers{
	public delegate void PrinoraFactoryModifiedEventHandler(VallaraBaseObject.Factory factory);
}
