using System;

namespace Eai.Shell.Adaptor
{
	/// <summary>
	/// Base of every adaptor: the manager creates it and hands it itself.
	/// </summary>
	public abstract class EaiAdaptor : IEaiAdaptor
	{
		private EaiAdaptorManager _manager;

		protected EaiAdaptor(EaiAdaptorManager manager)
		{
			this._manager = manager;
		}

		/// <summary>The manager that created the adaptor (application and portal info, program start)</summary>
		public EaiAdaptorManager Manager
		{
			get { return this._manager; }
		}

		public abstract string Name { get; }
		public abstract string LocalizedName { get; }
		public abstract string Description { get; }
		public abstract Version Version { get; }
	}
}
