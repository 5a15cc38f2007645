/*
 * Adapts a kernel class to the shared meta model's entity-domain interface. Instances cross over
 * as VallaraAisInstance wrappers around the kernel transactable. Property values are converted
 * through whatever domain the meta model maps each property's domain to. Identity lookups, counts,
 * enumeration and deletion are forwarded to the meta model's identity manager, keyed by this
 * class. Each read of Properties, IdentityProperties or DerivedEntityDomains builds a new list of
 * wrappers.
 */
using System.Collections;
using System.Collections.Generic;
using Sage.Shared.MetaModel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
	/// <summary>
	/// A kernel class seen as a shared meta model entity; instances are reached through the
	/// identity manager of the meta model and wrapped in VallaraAisInstance.
	/// </summary>
	internal class VallaraAisEntityDomain : VallaraAisDomain, IMetaEntityDomain
	{
		private readonly VallaraSharedMeta _metaModel;
		private readonly VallaraInterface _interface;

		internal VallaraAisEntityDomain(VallaraSharedMeta metaModel, VallaraInterface interf)
			: base(interf)
		{
			_metaModel = metaModel;
			_interface = interf;
		}

		internal VallaraInterface Interface
		{
			get { return _interface; }
		}

		internal override object WrapValue(object val)
		{
			// Null maps to null in both directions. Any other value must be a VallaraTransactable
			// here, and a VallaraAisInstance in UnwrapValue, or the cast throws.
			return null == val ? null : new VallaraAisInstance((VallaraTransactable)val);
		}

		internal override object UnwrapValue(object val)
		{
			return null == val ? null : ((VallaraAisInstance)val).Transactable;
		}

		private ICollection _wrapProperties(VallaraProperty[] properties)
		{
			List<IMetaProperty> result = new List<IMetaProperty>();
			foreach (VallaraProperty property in properties)
				result.Add(new VallaraAisProperty(_metaModel, property));
			return result;
		}

		public ICollection Properties
		{
			get { return _wrapProperties(_interface.Properties); }
		}

		public ICollection IdentityProperties
		{
			get { return _wrapProperties(_interface.IdentityProperties); }
		}

		public bool IsAbstract
		{
			get { return _interface.IsAbstract; }
		}

		public ICollection DerivedEntityDomains
		{
			get
			{
				List<IMetaEntityDomain> result = new List<IMetaEntityDomain>();
				foreach (VallaraClass subclass in _interface.Subclasses)
				{
					// A subclass whose mapped domain is not an entity domain is skipped instead of
					// causing a failure.
					IMetaEntityDomain entity = _metaModel.MapDomain(subclass) as IMetaEntityDomain;
					if (entity != null)
						result.Add(entity);
				}
				return result;
			}
		}

		public IMetaModel Model
		{
			get { return _metaModel; }
		}

		public IMetaCompilationContext CreateCompilationContext()
		{
			return new CompilationContext();
		}

		public IMetaEvaluationContext CreateEvaluationContext()
		{
			return new VallaraAisEvaluationContext(new VallaraEvaluationContext());
		}

		public IMetaInstance GetInstance(string identityValue)
		{
			// The identity manager's result goes through WrapValue, so a null identity yields a
			// null instance.
			return (IMetaInstance)WrapValue(_metaModel.IdentityManager.GetIdentity(_interface, identityValue));
		}

		public bool InstanceExists(string identityValue)
		{
			return _metaModel.IdentityManager.IdentityExists(_interface, identityValue);
		}

		/// <summary>
		/// Expressions are compiled by the class itself; the compilation context carries nothing.
		/// </summary>
		public IMetaExpression CompileExpression(IMetaCompilationContext compilationContext, string str)
		{
			return new VallaraAisExpression(_metaModel, _interface.ParseExpression(str));
		}

		public IMetaTransaction CreateTransaction()
		{
			return new VallaraAisTransaction(_metaModel);
		}

		/// <summary>
		/// Deletes the instance in a transaction of its own.
		/// </summary>
		public void DeleteIdentity(string identityValue)
		{
			using (VallaraTransactionScope scope = new VallaraTransactionScope(_metaModel.IdentityManager.VallaraMainManager))
			{
				// The delete runs inside the scope. Commit collects any failure in errors, and a
				// false result turns those errors into a VallaraException thrown before the scope
				// is disposed.
				_metaModel.IdentityManager.FindIdentity(_interface, identityValue).Delete();
				VallaraErrorContainer errors = new VallaraErrorContainer();
				if (!scope.Commit(errors, true))
					throw new VallaraException(errors);
			}
		}

		public IMetaIdentityEnumerator GetIdentities(string suchThat, string sortedBy, string distinctOn, bool interactive)
		{
			return new VallaraAisIdentityEnumerator(_metaModel.IdentityManager.GetIdentityEnumerator(_interface, suchThat, sortedBy, distinctOn, interactive));
		}

		public IMetaIdentityEnumerator GetIdentities(string startKey, int max)
		{
			return new VallaraAisIdentityEnumerator(_metaModel.IdentityManager.GetIdentityEnumerator(_interface, startKey, max, null));
		}

		public IMetaIdentityEnumerator GetAllIdentities()
		{
			return new VallaraAisIdentityEnumerator(_metaModel.IdentityManager.GetIdentityEnumerator(_interface));
		}

		public object GetPropertyValue(IMetaInstance instance, IMetaProperty property)
		{
			// Both arguments must be this adapter's own VallaraAisProperty and VallaraAisInstance
			// types; any other implementation fails these casts.
			VallaraProperty prop = ((VallaraAisProperty)property).Property;
			object val = ((VallaraAisInstance)instance).Transactable.GetPropertyValue(prop);
			// Example: if a property's domain maps to an entity domain, its kernel object comes
			// back wrapped in a VallaraAisInstance. For a plain domain, the base WrapValue returns
			// the value unchanged.
			return ((VallaraAisDomain)_metaModel.MapDomain(prop.Domain)).WrapValue(val);
		}

		public void SetPropertyValue(IMetaInstance instance, IMetaProperty property, object val)
		{
			VallaraProperty prop = ((VallaraAisProperty)property).Property;
			// Reverses GetPropertyValue: a VallaraAisInstance is unwrapped to its transactable
			// before the kernel sees it.
			val = ((VallaraAisDomain)_metaModel.MapDomain(prop.Domain)).UnwrapValue(val);
			((VallaraAisInstance)instance).Transactable.SetPropertyValue(prop, val);
		}

		/// <summary>
		/// Null when the class has no property of that name.
		/// </summary>
		public IMetaProperty LookupProperty(string name)
		{
			VallaraProperty property = _interface.GetPropertyByName(name);
			return property == null ? null : new VallaraAisProperty(_metaModel, property);
		}

		public bool AcceptsInstance(IMetaInstance instance)
		{
			VallaraAisInstance aisInstance = instance as VallaraAisInstance;
			// Instances of subclasses are accepted too, because the check is whether the
			// transactable's runtime type is assignable. A null or a foreign instance gives false.
			return aisInstance != null && _interface.Type.IsAssignableFrom(aisInstance.Transactable.GetType());
		}

		public int InstanceCount
		{
			get { return _metaModel.IdentityManager.GetIdentityCount(_interface); }
		}

		public string GetIdentityDescription(string identityValue)
		{
			return _metaModel.IdentityManager.GetIdentityDescription(_interface, identityValue);
		}

		/// <summary>
		/// It is empty because CompileExpression ignores the context it is given.
		/// </summary>
		private sealed class CompilationContext : IMetaCompilationContext
		{
		}
	}
}
