/*
 * Holds IBkCertificatValue items in a serializable Collection<T> and adds no behavior of its own.
 */
namespace Eai.Services.BankEbics.Model.Bank
{
	using System;
	using System.Collections.ObjectModel;

	[Serializable]
	public class BkCertificatValueValueCollection : Collection<IBkCertificatValue>
	{
		public BkCertificatValueValueCollection( )
		{}
	}
}
