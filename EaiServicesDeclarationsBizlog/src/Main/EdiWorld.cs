using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Sage.Common.Tools.Services;
using Eai.Shell.Model.Main;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Bizlog.Declaration;

namespace Eai.Services.Declarations.Bizlog.Main
{
	/// <summary>
	/// The declarations world: the main manager, the declaration manager and the five declaration
	/// entities (declarations, status details, authorizations, declaration views, OGAs used).
	/// </summary>
	public sealed class EdiWorld : EdiModel
	{
		private EdiMainManager.Factory _mainManagerModel;
		private EdiDeclarationManager.Factory _declarationModel;

		private EdiWorld()
		{
			_mainManagerModel = new EdiMainManager.Factory(this);
			_declarationModel = new EdiDeclarationManager.Factory(this);
			EndWorldDefinition();
		}

		/// <summary>
		/// Built on first use, after the shell world that it imports.
		/// </summary>
		public static new EdiWorld Instance
		{
			get
			{
				if (EdiModel.Instance == null)
				{
					Eai.Shell.Bizlog.Main.EaiWorld shell = Eai.Shell.Bizlog.Main.EaiWorld.Instance;
					EdiModel.Instance = new EdiWorld();
				}
				return (EdiWorld)EdiModel.Instance;
			}
		}

		public override EdiMainManagerModel MainManagerModel
		{
			get { return _mainManagerModel; }
		}

		public override EdiDeclarationManagerModel DeclarationModel
		{
			get { return _declarationModel; }
		}

		protected override PrinoraBaseMainManager.Factory RootFactory
		{
			get { return _mainManagerModel; }
		}
	}

	/// <summary>
	/// Main manager of the declarations: the root of the declarations cache, it holds the declaration
	/// manager and gives the shell's main manager.
	/// </summary>
	[Serializable]
	public sealed class EdiMainManager : PrinoraBaseMainManager, IEdiMainManager
	{
		[Serializable]
		public sealed class Factory : EdiMainManagerModel
		{
			internal Factory(VallaraBaseWorld world) : base(world, typeof(EdiMainManager), "EdiMainManager")
			{
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new EdiMainManager(this, mainMng);
			}
		}

		private EdiDeclarationManager _declarationManager;

		private EdiMainManager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
		}

		public IEdiDeclarationManager DeclarationManager
		{
			get
			{
				if (_declarationManager == null)
					_declarationManager = (EdiDeclarationManager)EdiWorld.Instance.DeclarationModel.NewInstance(this);
				return _declarationManager;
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
	/// Cache container of the declarations world, on the cache database named by the configuration
	/// (Cache.DatabaseDialect, Cache.DatabaseUrl ...), the same database as the shell's.
	/// </summary>
	public sealed class EdiCacheContainer : PrinoraCacheContainer
	{
		private static EdiCacheContainer _container;

		private EdiCacheContainer()
		{
		}

		public static EdiCacheContainer Container
		{
			get
			{
				if (_container == null)
					_container = new EdiCacheContainer();
				return _container;
			}
		}

		/// <summary>
		/// The main manager of the declarations cache; the first call opens the cache database and
		/// creates the declarations tables when they are missing.
		/// </summary>
		public static IEdiMainManager MainManager
		{
			get { return (IEdiMainManager)Container.BaseMainManager; }
		}

		public override VallaraBaseWorld GetWorld()
		{
			return EdiWorld.Instance;
		}

		public override PrinoraSqlDialect GetDialect()
		{
			return GetDialect(VallaraCache.DatabaseDialect);
		}
	}
}
