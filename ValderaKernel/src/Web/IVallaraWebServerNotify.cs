/*
 * Callbacks for GET and POST variables, each returning a bool.
 */
using System.Collections.Specialized;

namespace Valdera.Kernel.Web
{
	public interface IVallaraWebServerNotify
	{
		bool		OnPost(NameValueCollection getVar, NameValueCollection postVar);
		bool		OnGet(NameValueCollection getVar);
	}
}
