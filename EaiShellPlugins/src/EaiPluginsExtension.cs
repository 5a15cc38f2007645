namespace Eai.Shell.Plugins
{
	/// <summary>
	/// Base of every plug-in: the loader creates it and hands it itself.
	/// </summary>
	public abstract class EaiPluginsExtension
	{
		private EaiPluginsLoader _loader;

		/// <summary>Constructor for EaiPluginsExtension</summary>
		/// <param name="loader">The loader that created the plug-in</param>
		protected EaiPluginsExtension(EaiPluginsLoader loader)
		{
			this._loader = loader;
		}

		/// <summary>The loader that created the plug-in</summary>
		public EaiPluginsLoader Loader
		{
			get { return this._loader; }
		}
	}
}
