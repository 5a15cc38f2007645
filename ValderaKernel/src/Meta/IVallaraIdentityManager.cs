/*
 * Works with the identities of a VallaraInterface by string key. It checks that an identity
 * exists, gets or finds the object, counts identities and describes them, enumerates them, and
 * creates object builders. It also exposes the model and the main manager.
 */
namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// Summary description for IVallaraIdentityManager.
	/// </summary>
	public interface IVallaraIdentityManager
	{
		bool						IdentityExists(VallaraInterface interf, string key);
		VallaraTransactable				GetIdentity(VallaraInterface interf, string key);
		VallaraTransactable				FindIdentity(VallaraInterface interf, string key);
		int							GetIdentityCount(VallaraInterface interf);
		string						GetIdentityDescription(VallaraInterface interf, string key);
		/// <summary>
		/// Three enumerator overloads: a plain one, one with filter, sort and distinct expressions
		/// and an interactive flag, and one that starts at a key and takes a maximum count and a
		/// filter.
		/// </summary>
		IVallaraIdentityEnumerator		GetIdentityEnumerator(VallaraInterface interf);
		IVallaraIdentityEnumerator		GetIdentityEnumerator(VallaraInterface interf, string suchThat, string sortedBy, string distinctOn, bool interactive);
		IVallaraIdentityEnumerator		GetIdentityEnumerator(VallaraInterface interf, string startKey, int max, string filter);
		VallaraObjectBuilder			CreateBuilder();
		VallaraObjectBuilder			CreateBuilder(VallaraInterface interf, VallaraTransactable obj);
		VallaraBaseWorld Model
		{
			get;
		}
		VallaraMainManager				VallaraMainManager
		{
			get;
		}
	}
	
}
