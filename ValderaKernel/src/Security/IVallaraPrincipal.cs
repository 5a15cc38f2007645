using System.Security.Principal;

using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Security
{
	/// <summary>
	/// Represents a user of the system. 
	/// </summary>   
	public interface  IVallaraPrincipal
	{		
		/// <summary>
		/// The name of the user
		/// </summary>
		string			Name	{get;}


		/// <summary>
		/// if true, this user is authenticated.
		/// </summary>
		bool			IsAuthenticated {get;}

		/// <summary>
		/// Returns the permissions granted to this user.
		/// </summary>
		VallaraPermission 	GetPermissions();
	}
}
