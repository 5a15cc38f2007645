/*
 * Contract that the adaptor calls through a remoting proxy. Initialize is sent before each
 * forwarded operation, and TestAlive probes a link that already exists.
 */
using System;
using Eai.Shell.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Shell.Kernel;



using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;


namespace Eai.Services.BankEbics.Adaptor
{
	public interface IEbicsAdaptorAgent
	{
		void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo);


		Guid WizardBankEbics(BankEbicsInfo info);
		Guid ExecuteTransfert(BankEbicsOrder order);
        Guid ExecuteTransfertPaie(BankEbicsOrderPaie order);



		SessionsInfo GetSessionsInfo();

		/// <summary>
		/// Used here only as a probe: any exception it throws makes the adaptor drop the proxy and
		/// reconnect.
		/// </summary>
		void TestAlive();




		HistoriquesInfo GetHistoriquesInfo(string guid);

		BanksInfo GetBanques();
		BankInfo GetBanque(string codeBic);
	}
}
