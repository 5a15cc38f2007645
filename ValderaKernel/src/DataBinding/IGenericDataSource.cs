/*
 * A generic data source reads field values by name and hands out a descriptor per field. The
 * descriptor gives the field's type, display name and size limits, whether it is read-only or
 * nullable, and its mandatory element.
 */
using System;
using System.ComponentModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.DataBinding
{
	public interface IGenericDataSource
	{
		IGenericDataSourceFieldDescriptor GetPropertyDescriptor(string name);
		object GetFieldValue(string name);
	}
	
	public interface IGenericDataSourceFieldDescriptor
	{
		System.Type DataType
		{
			get;
		}
		
		string DisplayName
		{
			get;
		}
		
		bool IsReadOnly
		{
			get;
		}

		int Length
		{
			get;
		}
		
		int Precision
		{
			get;
		}

		int Scale
		{
			get;
		}

		bool Nullable
		{
			get;
		}
		
		VallaraValidateElement MandatoryElement
		{
			get;
		}
	
	}
}
