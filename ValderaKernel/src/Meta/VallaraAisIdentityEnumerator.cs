/*
 * Wraps a kernel identity enumerator for the meta model, passing the current description and value
 * straight through.
 */
using Sage.Shared.MetaModel;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	internal class VallaraAisIdentityEnumerator : IMetaIdentityEnumerator
	{
		private readonly IVallaraIdentityEnumerator _identityEnumerator;

		internal VallaraAisIdentityEnumerator(IVallaraIdentityEnumerator identityEnumerator)
		{
			_identityEnumerator = identityEnumerator;
		}

		public string CurrentDescription
		{
			get { return _identityEnumerator.CurrentDescription; }
		}

		public string CurrentIdentityValue
		{
			get { return _identityEnumerator.CurrentValue; }
		}

		public bool MoveNext()
		{
			// A null inner enumerator is treated as empty, so MoveNext returns false instead of
			// throwing.
			return _identityEnumerator != null && _identityEnumerator.MoveNext();
		}
	}
}
