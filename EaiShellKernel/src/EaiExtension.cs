namespace Eai.Shell.Kernel
{
	/// <summary>
	/// Base of every extension (service, connector): the loader creates it and hands it itself.
	/// </summary>
	public abstract class EaiExtension
	{
		private EaiLoader _loader;

		/// <summary>Constructor for EaiExtension</summary>
		/// <param name="loader">The loader that created the extension</param>
		protected EaiExtension(EaiLoader loader)
		{
			this._loader = loader;
		}

		/// <summary>The loader that created the extension</summary>
		public EaiLoader Loader
		{
			get { return this._loader; }
		}
	}
}
