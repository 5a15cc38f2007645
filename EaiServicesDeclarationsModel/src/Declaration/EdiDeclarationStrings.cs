using System.Resources;

namespace Eai.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Summary description for EdiDeclarationStrings.
	/// </summary>
	public sealed class EdiDeclarationStrings : EdiDeclarationBaseStrings
	{
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public EdiDeclarationStrings ()
		{
			
		}

		#endregion
	}
}
