using Valdera.Kernel.Core;
using Valdera.Kernel.Remoting;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// VallaraBindable is already inherited through VallaraPropertyContainer, so listing it again has no
	/// effect.
	/// </summary>
	public interface VallaraTransactable : VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable
	{
		VallaraObjectBuilder		ObjectBuilder
		{
			get;
		}
		
		bool					IsNew
		{
			get;
		}
		
		VallaraTransactable			EditLoad();
		
		void					EditSave();

		VallaraRemoteKey				RemoteKey
		{
			get;
		}
		
		string					IdentityValue
		{
			get;
		}
		
		void					ValidateRules(VallaraErrorContainer verifyErrors);

		IVallaraIdentityManager IdentityManager{
			get;
		}
		
		string FriendlyName
		{
			get;
		}

		void Delete();
		
		/// <summary>
		/// Values are read and written per VallaraProperty and are untyped as object.
		/// </summary>
		void SetPropertyValue(VallaraProperty property, object val);
		object GetPropertyValue(VallaraProperty property);
	}
}
