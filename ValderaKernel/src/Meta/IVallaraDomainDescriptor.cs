/*
 * Describes a data domain through its id, name, type and options. The options are held both as a
 * string and as a dictionary. The descriptor converts values to and from edit text and can be
 * compared with another descriptor.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	public interface IVallaraDomainDescriptor: VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable
	{
		long		Id
		{
			get;
			set;
		}
		
		string		Name
		{
			get;
			set;
		}

		VallaraDomainDescriptorObject.DomainTypeEnum	DomainType
		{
			get;
			set;
		}
		/// <summary>
		/// The new modifier hides an Options member inherited from a base interface; code that uses
		/// this interface sees this get/set version.
		/// </summary>
		new string		Options
		{
			get;
			set;
		}

		VallaraDomainDescriptorObject.OptionsDictionnary		OptionsAsDictionnary
		{
			get;
			set;
		}

		VallaraDomain		DomainForRawValue
		{
			get;
		}
		string				EditFormat(object val);
		
		object				EditParse(VallaraPropertyContainer obj, string propertyName, string val, VallaraErrorContainer errors);
			
		bool				Equals(IVallaraDomainDescriptor domainDescriptor);

	}
}
