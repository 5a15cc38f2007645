namespace Eai.Services.Declarations.Desktop.Properties
{
	/// <summary>
	/// Resources of the declarations service: the default layouts of the declarations grid and of
	/// the status detail grid, the DADS-U insurance contract request, the Acrobat Reader warning.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
					resourceMan = new global::System.Resources.ResourceManager("Eai.Services.Declarations.Desktop.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static string gridlayout { get { return ResourceManager.GetString("gridlayout"); } }
		internal static string gridLayout_status { get { return ResourceManager.GetString("gridLayout_status"); } }
		internal static string dadsuInscription { get { return ResourceManager.GetString("dadsuInscription"); } }
		internal static string WARNING_ACROBAT_TITLE { get { return ResourceManager.GetString("WARNING_ACROBAT_TITLE"); } }
		internal static string WARNING_ACROBAT_MESG { get { return ResourceManager.GetString("WARNING_ACROBAT_MESG"); } }
	}
}
