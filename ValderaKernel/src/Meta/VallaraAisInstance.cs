/*
 * Wraps a kernel transactable as a meta instance. Identity and string form come from the
 * transactable, which expression and transaction code read back through Transactable.
 */
using Sage.Shared.MetaModel;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta
{
	public class VallaraAisInstance : IMetaInstance
	{
		private readonly VallaraTransactable _transactable;

		public VallaraAisInstance(VallaraTransactable transactable)
		{
			_transactable = transactable;
		}

		public VallaraTransactable Transactable
		{
			get { return _transactable; }
		}

		public string IdentityValue
		{
			get { return _transactable.IdentityValue; }
		}

		public override string ToString()
		{
			return _transactable.ToString();
		}
	}
}
