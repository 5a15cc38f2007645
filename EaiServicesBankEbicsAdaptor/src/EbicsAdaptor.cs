/*
 * Exposes bank EBICS operations to callers by forwarding each request to a separate agent reached
 * over .NET Remoting TCP. The agent proxy and its client channel sit in static fields, so every
 * adaptor instance in the process shares one connection. Each forwarding method first runs
 * _initAgent, which probes the existing proxy, rebuilds it if the probe throws, and re-sends the
 * application and portal info before the call. Failures are logged and rethrown wrapped.
 */
using System;
using Eai.Shell.Adaptor;
using Eai.Services.BankEbics.Protocol;
using Eai.Shell.Kernel;



using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using Valdera.Kernel.Diagnostics;

namespace Eai.Services.BankEbics.Adaptor
{
	public class EbicsAdaptor : EaiAdaptor, IEbicsAdaptor
	{
		public override Version Version
		{
			get { return new Version(1, 0); }
		}

		public EbicsAdaptor(EaiAdaptorManager manager) : base(manager) { }
		
		public override string Name
		{
			get { return "BkE bank Adaptor"; }
		}

		public override string LocalizedName
		{
			get { return "Adaptateur pour les transmissions bancaires EBICS légales"; }
		}

		public override string Description
		{
			get { return "Cet adaptateur permet aux applications de transmettre des ordres/relevés vers les banques EBICS."; }
		}


		/// <summary>
		/// Shared proxy to the agent. It is null until first use and is reset to null when its
		/// liveness check throws.
		/// </summary>
		private static IEbicsAdaptorAgent _agent;
		/// <summary>
		/// Channel registered for the proxy, kept so it can be unregistered when the agent stops
		/// responding.
		/// </summary>
		private static TcpClientChannel _clientChannel;
		private void _initAgent()
		{
			if (_agent != null)
			{
				// A proxy from an earlier call may point to an agent that is gone, so any
				// exception from TestAlive counts as a dead link.
				try { _agent.TestAlive(); }
				catch (Exception ex) {
					Valdera.Kernel.Core.VallaraLog.Exception(ex);
					_agent = null;
					// Unregisters only when the channel registered under that name is this same
					// instance, so another channel that shares the name is left registered.
					if (ChannelServices.GetChannel(_clientChannel.ChannelName) == _clientChannel)
						ChannelServices.UnregisterChannel(_clientChannel);
				}
			}

			if (_agent != null)
			{
				// Initialize is sent again on every call, so the agent works with the current
				// manager's application and portal info.
				_agent.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
				return;
			}

			// On the reconnect path the EAI application is launched before the proxy is created.
			Manager.LaunchEaiApplication();

			//call client

			_clientChannel = new TcpClientChannel();
			// Skipping registration when a channel with that name exists avoids ChannelServices
			// rejecting a duplicate name.
			if (ChannelServices.GetChannel(_clientChannel.ChannelName) == null)
			{
				ChannelServices.RegisterChannel(_clientChannel, false);
			}


			// The proxy targets the agent's URI taken from IEbicsAdaptorAgentRegistration.
			_agent = (IEbicsAdaptorAgent)EaiRemoting.CreateClientAgent(typeof(IEbicsAdaptorAgent), IEbicsAdaptorAgentRegistration.Uri);

		
			_agent.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
		}

        public Guid WizardBank(BankEbicsInfo info)
		{
			try
			{
				// Each remote operation follows the same steps: call TrimWorkingSet, ensure an
				// initialized agent, then forward. Any exception, local or remote, is logged and
				// rethrown inside a VallaraException with an empty message.
				VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.WizardBankEbics(info);
			}
			catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
		}

		public Guid ExecuteTransfert(BankEbicsOrder order)
		{
			try
			{
				VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.ExecuteTransfert(order);
			}
			catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
		}
        public Guid ExecuteTransfertPaie(BankEbicsOrderPaie order)
        {
            try
            {
                VallaraMemory.TrimWorkingSet();
                _initAgent();
                return _agent.ExecuteTransfertPaie(order);
            }
            catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
        }


        public BankEbicsInfo CreateBankEbicsInfo()
		{
			// The Create methods build empty protocol objects locally without contacting the
			// agent, so callers can fill them in before passing them to the forwarding methods.
			return new BankEbicsInfo();
		}
		public BankEbicsOrder CreateBankEbicsOrder()
		{
			return new BankEbicsOrder();
		}

        public BankEbicsOrderPaie CreateBankEbicsOrderPaie()
        {
            return new BankEbicsOrderPaie();
        }
		


		public SessionsInfo GetSessionsInfo()
		{
			try
			{
				VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.GetSessionsInfo();
			}
			catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
		}


        




		public HistoriquesInfo GetHistoriquesInfo(string guid)
		{
			try
			{
				VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.GetHistoriquesInfo(guid);
			}
			catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
		}



		public BanksInfo GetBanques()
		{
			try
			{
				VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.GetBanques();
			}
			catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
		}
		public BankInfo GetBanque(string codeBic)
		{
			try
			{
				VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.GetBanque(codeBic);
			}
			catch (Exception ex) { Valdera.Kernel.Core.VallaraLog.Exception(ex); throw new Valdera.Kernel.Core.VallaraException(ex, ""); }
		}
	}
}
