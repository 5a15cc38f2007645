/*
 * Checks a string value, returning an error message and handing back a fixed value through an out
 * parameter.
 */
namespace Valdera.Kernel.Domains.Validators
{
	public interface IVallaraValidator
	{
		string GetErrorMessage(string value, out string fixedValue);
	}

}
