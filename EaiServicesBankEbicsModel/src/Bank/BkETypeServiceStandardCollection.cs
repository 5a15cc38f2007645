/*
 * Wraps BkETypeServiceStandard items in a Collection<T>; BkETypeServiceStandards holds one such
 * collection, created empty.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
	using System.Collections.ObjectModel;

	public class BkETypeServiceStandardCollection : Collection<BkETypeServiceStandard>
	{
		/// <summary>
		/// This indexer hides the base indexer and is get-only, so assigning by index through this
		/// type does not compile.
		/// </summary>
		public BkETypeServiceStandard this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}

	public class BkETypeServiceStandards
	{
		public BkETypeServiceStandardCollection ListType; 

		public BkETypeServiceStandards()
		{ 
			ListType = new BkETypeServiceStandardCollection();
		}
	}
}
