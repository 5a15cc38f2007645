using System;
using System.Collections.Generic;
using Sage.Shared.MetaModel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// The kernel's model seen through the shared meta model interfaces (Sage.Shared.MetaModel):
	/// classes, domains, properties and instances of one identity manager's world are wrapped in
	/// the VallaraAis* classes.
	/// </summary>
	public class VallaraSharedMeta : IMetaModel
	{
		private readonly IVallaraIdentityManager _identityManager;
		private readonly IMetaLogger _logger;
		private readonly Dictionary<VallaraDomain, IMetaDomain> _domains = new Dictionary<VallaraDomain, IMetaDomain>();

		public VallaraSharedMeta(IVallaraIdentityManager identityManager, IMetaLogger logger)
		{
			_identityManager = identityManager;
			_logger = logger;
		}

		internal IVallaraIdentityManager IdentityManager
		{
			get { return _identityManager; }
		}

		internal IMetaLogger Logger
		{
			get { return _logger; }
		}

		/// <summary>
		/// One wrapper per kernel domain, made on first use.
		/// </summary>
		internal IMetaDomain MapDomain(VallaraDomain domain)
		{
			if (domain == null)
				return null;
			lock (_domains)
			{
				IMetaDomain result;
				if (!_domains.TryGetValue(domain, out result))
				{
					if (domain is VallaraInterface)
						result = new VallaraAisEntityDomain(this, (VallaraInterface)domain);
					else if (domain is VallaraCollection.Domain)
						result = new VallaraAisCollectionDomain(this, (VallaraCollection.Domain)domain);
					else if (domain is VallaraEnum.Domain)
						result = new VallaraAisEnumDomain(this, (VallaraEnum.Domain)domain);
					else
						result = new VallaraAisDomain(domain);
					_domains[domain] = result;
				}
				return result;
			}
		}

		public IMetaDomain LookupDomain(Type type)
		{
			return MapDomain(VallaraDomain.ForType(type));
		}

		/// <summary>
		/// Null when the world has no class of that name.
		/// </summary>
		public IMetaEntityDomain LookupEntityDomain(string name)
		{
			return MapDomain(_identityManager.Model.LookupDomain(name) as VallaraInterface) as IMetaEntityDomain;
		}
	}
}
