/*
 * Mapping context that creates objects, finds or makes edit clones, adds and updates objects, and
 * tracks a primary object and the set of modified objects. Submit takes an error container and a
 * warning flag and returns a transactable.
 */
using System.Collections;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
	public interface IVallaraMappingContext
	{
		VallaraTransactable			CreateObject(VallaraInterface interf);
		VallaraTransactable			LookupEditClone(VallaraTransactable objToClone);
		VallaraTransactable			CloneForEdit(VallaraTransactable objToClone);
		void					Add(VallaraTransactable obj, VallaraTransactable nextObj);
		void					Update(VallaraTransactable obj);
		VallaraTransactable			PrimaryObject
		{
			get;
		}
		ICollection				ModifiedObjects
		{
			get;
		}
		int						ModifiedObjectsCount
		{
			get;
		}
		VallaraTransactable			Submit(VallaraErrorContainer errors, bool acceptWarnings);
	}
}
