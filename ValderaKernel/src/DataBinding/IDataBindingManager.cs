/*
 * Data binding contract that exposes the bound object's System.Type and its main manager, and
 * looks up a field schema from a property path.
 */
using System;

namespace Valdera.Kernel.DataBinding 
{
	/// <summary>
	/// Summary description for IDataBindingManager.
	/// </summary>
	public interface IDataBindingManager
	{
		System.Type DataBindingObjectType
		{
			get;
		}

		Valdera.Kernel.Meta.VallaraMainManager MainManager
		{
			get;
		}
	
		VallaraDataSourceFieldSchema GetPropertyDescriptorFromType(string propertyPath);

	}
}
