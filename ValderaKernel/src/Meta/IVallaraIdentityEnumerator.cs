using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for IVallaraIdentityEnumerator.
	/// </summary>
	public interface IVallaraIdentityEnumerator
	{
		/// <summary>
		/// Call MoveNext and get true before reading the current value and description.
		/// </summary>
		bool MoveNext();	
		string	CurrentValue
		{
			get;
		}
		
		string	CurrentDescription
		{
			get;
		}
	}
}
