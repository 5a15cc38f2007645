/*
 * Exposes a Guid that identifies an instance.
 */
using System;
namespace Valdera.Kernel.Meta
{
	public interface IVallaraInstanceIdHolder
	{
		Guid InstanceId { get; }
	}	
}
