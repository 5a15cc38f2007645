/*
 * Public contract of the EBICS adaptor, with a fixed COM interface identifier set by the Guid
 * attribute. EbicsAdaptor implements it by forwarding the operations to IEbicsAdaptorAgent and
 * building the Create objects itself.
 */
using System;
using System.Runtime.InteropServices;
using Eai.Services.BankEbics.Protocol;
using Eai.Shell.Adaptor;



namespace Eai.Services.BankEbics.Adaptor
{
	[Guid("ACF34567-A680-5BCE-03DE-88A8F0147BBD")]
	public interface IEbicsAdaptor : IEaiAdaptor
	{



		Guid WizardBank(BankEbicsInfo info);
        



		Guid ExecuteTransfert(BankEbicsOrder order);
        Guid ExecuteTransfertPaie(BankEbicsOrderPaie order);

		BankEbicsInfo CreateBankEbicsInfo();
		BankEbicsOrder CreateBankEbicsOrder();


        BankEbicsOrderPaie CreateBankEbicsOrderPaie();



		SessionsInfo GetSessionsInfo();
		
		
		
		
		
		HistoriquesInfo GetHistoriquesInfo(string guid);

		BanksInfo GetBanques();
		BankInfo GetBanque(string codeBic);
	}
}
