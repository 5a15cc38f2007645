/*
 * Exposes one EdiDeclarationCapabilities object. The first read of Instance asks
 * VallaraCapabilitiesManager for it and casts it, and the static field then serves every later
 * read.
 */
using Valdera.Kernel.Core;

namespace Eai.Services.Declarations.Model.Declaration
{
public sealed class DeclarationCapabilities
	{
		private static EdiDeclarationCapabilities _capabilities = null;
		
		#region Constructors

		private DeclarationCapabilities()
		{
		}

		#endregion

		#region Public properties

		public static EdiDeclarationCapabilities Instance
		{
			get 
			{
				if (_capabilities == null)
				{
					_capabilities = (EdiDeclarationCapabilities)VallaraCapabilitiesManager.GetCapabilities(typeof(EdiDeclarationCapabilities));
				}

				return _capabilities;
			}
		}
        #endregion
    }
}
