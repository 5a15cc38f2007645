using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Eai.Shell.Model.Main;
using Eai.Services.BankEbics.Model.Bank;
using Eai.Services.BankEbics.Model.Main;
using Eai.Services.BankEbics.Bizlog.Bank;

namespace Eai.Services.BankEbics.Bizlog.Main
{
	/// <summary>
	/// The EBICS world: the main manager, the bank manager and the entities of the bank model (banks,
	/// services, certificates, history, sessions …).
	/// </summary>
	public sealed class BkEWorld : BkEModel
	{
		private BkEMainManager.Factory _mainManagerModel;
		private BkEBankManager.Factory _bankModel;

		private BkEWorld()
		{
			_mainManagerModel = new BkEMainManager.Factory(this);
			_bankModel = new BkEBankManager.Factory(this);
			EndWorldDefinition();
		}

		/// <summary>
		/// Built on first use, after the shell world that it imports.
		/// </summary>
		public static new BkEWorld Instance
		{
			get
			{
				if (BkEModel.Instance == null)
				{
					Eai.Shell.Bizlog.Main.EaiWorld shell = Eai.Shell.Bizlog.Main.EaiWorld.Instance;
					BkEModel.Instance = new BkEWorld();
				}
				return (BkEWorld)BkEModel.Instance;
			}
		}

		public override BkEMainManagerModel MainManagerModel
		{
			get { return _mainManagerModel; }
		}

		public override BkEBankManagerModel BankModel
		{
			get { return _bankModel; }
		}

		protected override PrinoraBaseMainManager.Factory RootFactory
		{
			get { return _mainManagerModel; }
		}
	}

	/// <summary>
	/// Main manager of the EBICS cache: holds the bank manager and gives the shell's main manager.
	/// </summary>
	[Serializable]
	public sealed class BkEMainManager : PrinoraBaseMainManager, IBkEMainManager
	{
		[Serializable]
		public sealed class Factory : BkEMainManagerModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(BkEMainManager), "BkEMainManager")
			{
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new BkEMainManager(this, mainMng);
			}
		}

		private BkEBankManager _bankManager;

		private BkEMainManager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		public IBkEBankManager BankManager
		{
			get
			{
				if (_bankManager == null)
					_bankManager = (BkEBankManager)BkEWorld.Instance.BankModel.NewInstance(this);
				return _bankManager;
			}
		}

		/// <summary>
		/// The shell's main manager, from the shell's cache container.
		/// </summary>
		public IEaiMainManager EaiMainManager
		{
			get { return Eai.Shell.Bizlog.Main.EaiCacheContainer.MainManager; }
		}
	}

	/// <summary>
	/// Cache container of the EBICS world, on the cache database named by the configuration
	/// (Cache.DatabaseDialect, Cache.DatabaseUrl ...), the same database as the shell's.
	/// </summary>
	public sealed class BkECacheContainer : PrinoraCacheContainer
	{
		private static BkECacheContainer _container;

		private BkECacheContainer()
		{
		}

		public static BkECacheContainer Container
		{
			get
			{
				if (_container == null)
					_container = new BkECacheContainer();
				return _container;
			}
		}

		/// <summary>
		/// The main manager of the EBICS cache; the first call opens the cache database and creates
		/// the EBICS tables when they are missing.
		/// </summary>
		public static IBkEMainManager MainManager
		{
			get { return (IBkEMainManager)Container.BaseMainManager; }
		}

		public override VallaraBaseWorld GetWorld()
		{
			return BkEWorld.Instance;
		}

		public override PrinoraSqlDialect GetDialect()
		{
			return GetDialect(VallaraCache.DatabaseDialect);
		}
	}
}
