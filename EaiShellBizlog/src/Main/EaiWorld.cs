using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.Shared;
using Eai.Shell.Bizlog.Shared;

namespace Eai.Shell.Bizlog.Main
{
	/// <summary>
	/// The shell world: the main manager, the shared manager and the six shared entities.
	/// </summary>
	public sealed class EaiWorld : EaiModel
	{
		private EaiMainManager.Factory _mainManagerModel;
		private EaiSharedManager.Factory _sharedModel;

		private EaiWorld()
		{
			_mainManagerModel = new EaiMainManager.Factory(this);
			_sharedModel = new EaiSharedManager.Factory(this);
			EndWorldDefinition();
		}

		/// <summary>
		/// Built on first use.
		/// </summary>
		public static new EaiWorld Instance
		{
			get
			{
				if (EaiModel.Instance == null)
					EaiModel.Instance = new EaiWorld();
				return (EaiWorld)EaiModel.Instance;
			}
		}

		public override EaiMainManagerModel MainManagerModel
		{
			get { return _mainManagerModel; }
		}

		public override EaiSharedManagerModel SharedModel
		{
			get { return _sharedModel; }
		}

		protected override PrinoraBaseMainManager.Factory RootFactory
		{
			get { return _mainManagerModel; }
		}
	}

	/// <summary>
	/// Main manager of the shell: the root of the cache, it holds the shared manager.
	/// </summary>
	[Serializable]
	public sealed class EaiMainManager : PrinoraBaseMainManager, IEaiMainManager
	{
		[Serializable]
		public sealed class Factory : EaiMainManagerModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EaiMainManager), "EaiMainManager")
			{
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new EaiMainManager(this, mainMng);
			}
		}

		private EaiSharedManager _sharedManager;

		private EaiMainManager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		public IEaiSharedManager SharedManager
		{
			get
			{
				if (_sharedManager == null)
					_sharedManager = (EaiSharedManager)EaiWorld.Instance.SharedModel.NewInstance(this);
				return _sharedManager;
			}
		}
	}

	/// <summary>
	/// Cache container of the shell world, on the cache database named by the configuration
	/// (Cache.DatabaseDialect, Cache.DatabaseUrl ...).
	/// </summary>
	public sealed class EaiCacheContainer : PrinoraCacheContainer
	{
		private static EaiCacheContainer _container;

		private EaiCacheContainer()
		{
		}

		public static EaiCacheContainer Container
		{
			get
			{
				if (_container == null)
					_container = new EaiCacheContainer();
				return _container;
			}
		}

		/// <summary>
		/// The main manager of the cache; the first call opens the cache database and creates the
		/// shell's tables when they are missing.
		/// </summary>
		public static IEaiMainManager MainManager
		{
			get { return (IEaiMainManager)Container.BaseMainManager; }
		}

		public override VallaraBaseWorld GetWorld()
		{
			return EaiWorld.Instance;
		}

		public override PrinoraSqlDialect GetDialect()
		{
			return GetDialect(VallaraCache.DatabaseDialect);
		}
	}
}
