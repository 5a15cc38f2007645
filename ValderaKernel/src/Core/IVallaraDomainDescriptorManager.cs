/*
 * Creates domain descriptors from an object builder, returns all of them as a list, and looks one
 * up either by its numeric id or by its name.
 */
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Core 
{
	public interface IVallaraDomainDescriptorManager
	{
		IVallaraDomainDescriptor		CreateDomainDescriptor(VallaraObjectBuilder builder);
		
		VallaraList<IVallaraDomainDescriptor>		GetAllDomainDescriptors();
		
		IVallaraDomainDescriptor		GetDomainDescriptor(long domainId);
		
		IVallaraDomainDescriptor		GetDomainDescriptor(string domainName);		
		
	}
}
