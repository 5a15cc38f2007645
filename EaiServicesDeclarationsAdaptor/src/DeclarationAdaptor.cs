/*
 * Forwards declaration, status, RIB/IBAN and EDI request calls from the EAI shell to a remote
 * agent reached over a .NET Remoting TCP channel, and sends TDFC declarations to a second agent.
 * Each public operation first runs _initAgent or _initAgentTdfc. If an agent is cached, they probe
 * it with TestAlive, drop it and unregister the client channel when the probe throws, and
 * otherwise re-initialize it. With no agent they launch the EAI application through the manager,
 * register a TCP client channel, create the proxy and initialize it. Agents and channel are
 * static, so every instance in the process shares them, and failures are logged and rethrown as
 * VallaraException carrying OperationFailure.
 */
using System;
using System.Windows.Forms;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using System.Security.Permissions;
using Valdera.Kernel.Collections;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;

namespace Eai.Services.Declarations.Adaptor
{
	public class DeclarationAdaptor: EaiAdaptor, IDeclarationAdaptor, IDeclarationTdfcAdaptor 
	{
		/// <summary>
		/// Proxy cached across calls and across instances; null means the next _initAgent must
		/// launch the application and build a new proxy.
		/// </summary>
		private static IDeclarationAdaptorAgent _agent = null;
        /// <summary>
        /// Same role for the TDFC agent, managed only by _initAgentTdfc.
        /// </summary>
        private static IDeclarationTdfcAdaptorAgent _agentTdfc = null;
        /// <summary>
        /// Shared by both init methods: each overwrites it when it builds its agent, so a failed
        /// probe on either agent unregisters whichever channel was created last.
        /// </summary>
        private static TcpClientChannel _clientChannel;

        public DeclarationAdaptor(EaiAdaptorManager manager): base(manager) 
		{
		}
		
		public override string Name 
		{
			get 
			{
				return "EDI Declaration Adaptor";
			}
		}
		public override string LocalizedName 
		{
			get 
			{
				return "Adaptateur pour les Déclarations EDI";
			}
		}
		public override string Description 
		{
			get 
			{
				return "Cet adaptateur permet aux applications d'envoyer des déclarations légales et fiscales (TVA, TDFC, DUCS, TDS) aux administrations concernées.";
			}
		}
		public override Version Version 
		{
			get 
			{
				return new Version(2, 0);
			}
		}

        /// <summary>
        /// Returns 0 when an agent is ready, or the nonzero code from LaunchEaiApplication, in
        /// which case no channel or proxy is created and _agent stays null; only PostDeclarationV4
        /// looks at this result.
        /// </summary>
        private int _initAgent()
        {
            int error = 0;
            if (DeclarationAdaptor._agent != null)
            {
                TRACE_INTERFACECOM("_agent != null \r\n");
                try
                {
                    // Any exception from this remote call is taken to mean the server is gone; the
                    // user name from the environment is only passed through.
                    DeclarationAdaptor._agent.TestAlive(Environment.GetEnvironmentVariable("USERNAME"));
                }
                catch (Exception e)
                {
                    VallaraLog.Exception(e);
                    TRACE_INTERFACECOM("UnregisterChannel \r\n");
                    try
                    {
                        // il faut detruire les canaux pour utiliser le nouveau port valide du nouveau serveur
                        if (DeclarationAdaptor._clientChannel != null)
                        {
                            ChannelServices.UnregisterChannel(DeclarationAdaptor._clientChannel);
                        }
                    }
                    catch
                    {
                        TRACE_INTERFACECOM("_clientChannel\r\n");
                        DeclarationAdaptor._agent = null;
                    }
                    // Reset whether or not unregistering succeeded, so a failed probe always leads
                    // to a rebuilt proxy below.
                    DeclarationAdaptor._agent = null;
                    TRACE_INTERFACECOM("Reset _agent = null \r\n");
                }
            }

            // Still non-null here only when the probe succeeded.
            if (DeclarationAdaptor._agent != null)
            {
                TRACE_INTERFACECOM("_agent.Initialize \r\n");
                // appel pour que le client recupere le bon serveur DCOM
                DeclarationAdaptor._agent.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
                return 0;
            }

            TRACE_INTERFACECOM("LaunchEaiApplication \r\n");
            error = Manager.LaunchEaiApplication();
            if (error != 0)
            {
                return error;
            }

            DeclarationAdaptor._clientChannel = new TcpClientChannel();
            // Registering a second channel under a name already in use throws in .NET Remoting, so
            // when one exists the new object stays unregistered and the existing channel serves
            // the proxy; unregistering that object later can then throw, which the probe path
            // catches.
            if (ChannelServices.GetChannel(DeclarationAdaptor._clientChannel.ChannelName) == null)
            {
                ChannelServices.RegisterChannel(DeclarationAdaptor._clientChannel, false);
            }
            // The proxy is built from the interface type and the URI held in
            // IDeclarationAdaptorAgentRegistration.
            DeclarationAdaptor._agent = (IDeclarationAdaptorAgent)EaiRemoting.CreateClientAgent(typeof(IDeclarationAdaptorAgent), IDeclarationAdaptorAgentRegistration.Uri);
            DeclarationAdaptor._agent.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
            return error;
        }

        /// <summary>
        /// Same probe, reset and rebuild sequence as _initAgent, for the TDFC agent, but it returns
        /// no launch code and logs an unregister failure instead of tracing it.
        /// </summary>
        private void _initAgentTdfc()
        {
            if (DeclarationAdaptor._agentTdfc != null)
            {
                try
                {
                    DeclarationAdaptor._agentTdfc.TestAlive(Environment.GetEnvironmentVariable("USERNAME"));
                }
                catch (Exception e)
                {
                    VallaraLog.Exception(e);
                    // As in _initAgent, a null or unregistered channel is tolerated, so
                    // _agentTdfc is always reset.
                    try
                    {
                        if (DeclarationAdaptor._clientChannel != null)
                        {
                            ChannelServices.UnregisterChannel(DeclarationAdaptor._clientChannel);
                        }
                    }
                    catch (Exception exc)
                    {
                        VallaraLog.Exception(exc);
                    }
                    DeclarationAdaptor._agentTdfc = null;
                }
            }

            if (DeclarationAdaptor._agentTdfc != null)
            {
                DeclarationAdaptor._agentTdfc.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
                return;
            }

            Manager.LaunchEaiApplication();

            DeclarationAdaptor._clientChannel = new TcpClientChannel();
            if (ChannelServices.GetChannel(DeclarationAdaptor._clientChannel.ChannelName) == null)
            {
                ChannelServices.RegisterChannel(DeclarationAdaptor._clientChannel, false);
            }
            // Uses the TDFC URI, so this proxy is separate from _agent even though
            // IDeclarationTdfcAdaptorAgent extends IDeclarationAdaptorAgent.
            DeclarationAdaptor._agentTdfc = (IDeclarationTdfcAdaptorAgent)EaiRemoting.CreateClientAgent(typeof(IDeclarationTdfcAdaptorAgent), IDeclarationTdfcAdaptorAgentRegistration.Uri);

            DeclarationAdaptor._agentTdfc.Initialize(Manager.ApplicationInfo, Manager.PortalInfo);
        }

        /// <summary>
        /// Every declaration type is accepted.
        /// </summary>
        public bool Supports(DeclarationTypeEnum type)
		{
			return true;
		}

		/// <summary>
		/// Throws for every type, so nothing can be configured through this adaptor.
		/// </summary>
		public void Configure(DeclarationTypeEnum type)
		{
			throw new ApplicationException(DeclarationAdaptorStringsBase.ConfigureNotSupported);
		}

		/// <summary>
		/// Trims the working set, readies the agent, then forwards; any exception, including the
		/// one raised when a failed launch left _agent null, is logged and wrapped.
		/// </summary>
		public string PostDeclaration(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
		{
			try
			{
                VallaraMemory.TrimWorkingSet();
				_initAgent();
				return _agent.PostDeclaration(type, declarationInfo, taxDebtor, body);
			}
			catch(Exception exc)
			{
				VallaraLog.Exception(exc);
				throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
			}
		}

        /// <summary>
        /// Same steps and same agent call as PostDeclaration.
        /// </summary>
        public string PostDeclarationV2(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
        {
            try
            {
                VallaraMemory.TrimWorkingSet();
                _initAgent();
                return _agent.PostDeclaration(type, declarationInfo, taxDebtor, body);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

        /// <summary>
        /// Also forwards to the agent's PostDeclaration, exactly as PostDeclaration does.
        /// </summary>
        public string PostDeclarationV3(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
        {
            try
            {
                VallaraMemory.TrimWorkingSet();
                _initAgent();
                return _agent.PostDeclaration(type, declarationInfo, taxDebtor, body);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

        /// <summary>
        /// error is set first so it has a value on every path. A positive launch code returns null
        /// with that code, for example code 3 gives null and error 3; otherwise the agent's
        /// PostDeclarationV4 result comes back with error 0.
        /// </summary>
        public string PostDeclarationV4(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int error)
        {
            error = 0;
            try
            {
                VallaraMemory.TrimWorkingSet();
                error = _initAgent();
                if (error > 0)
                {
                    return null;
                }
                return _agent.PostDeclarationV4(type, declarationInfo, taxDebtor, body);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

        /// <summary>
        /// Uses the TDFC agent and its own init path; ediResponse goes through unchanged.
        /// </summary>
        public string PostTdfcDeclaration(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool ediResponse)
        {
            try
            {
                VallaraMemory.TrimWorkingSet();
                _initAgentTdfc();
                return _agentTdfc.PostTdfcDeclaration(declarationInfo, taxDebtor, body, ediResponse);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

		/// <summary>
		/// Unlike the posting methods, no working-set trim is done here.
		/// </summary>
		public DeclarationStatusEnum GetDeclarationStatus(string id)
		{
			try
			{
				_initAgent();
				return _agent.GetDeclarationStatus(id);
			}
			catch(Exception exc)
			{
				VallaraLog.Exception(exc);
				throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
			}
		}

		public void ShowDeclarations(DeclarationTypeEnum type)
		{
			try
			{
				_initAgent();
				// The agent takes the type as an int, so the enum is cast to its underlying value.
				_agent.ShowDeclarations((int)type);
			}
			catch(Exception exc)
			{
				VallaraLog.Exception(exc);
				throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
			}
		}

        #region "Factory methods:"
        /// <summary>
        /// These factories return new, empty protocol objects that callers fill in before passing
        /// them to the post methods.
        /// </summary>
        public TaxDebtorInfo CreateTaxDebtorInfo()
        {
            return new TaxDebtorInfo();
        }

        public DeclarationInfo CreateDeclarationInfo()
        {
            return new DeclarationInfo();
        }

        public Period CreatePeriod(string begin, string periodEnd)
        {
            return new Period(begin, periodEnd);
        }
        #endregion

        /// <summary>
        /// Maps by member name: ToString gives the name and Enum.Parse looks it up in the target
        /// enum, so a member named X becomes that enum's X, while a name absent there makes
        /// Enum.Parse throw ArgumentException.
        /// </summary>
        public static EdiDeclarationDeclarationTypeEnum DeclarationEnumToVallaraEnum(DeclarationTypeEnum type)
		{
			return (EdiDeclarationDeclarationTypeEnum) Enum.Parse(typeof(EdiDeclarationDeclarationTypeEnum), type.ToString());
		}

        #region Qualification RIB/IBAN

        /// <summary>
        /// error is filled by the remote agent; if an exception is thrown instead, the caller gets
        /// a VallaraException and no code.
        /// </summary>
        public string GetResultRibToIban(string idFonctionnel, out int error)
        {
            try
            {
                _initAgent();
                return _agent.GetResultRibToIban(idFonctionnel, out error);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

        public string PostRibToIban(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int errorCode)
        {
            try
            {
                _initAgent();
                return _agent.PostRibToIban(declarationInfo, taxDebtor, body, out errorCode);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

        #endregion

        static void TRACE_INTERFACECOM(string text)
        {
        }

        /// <summary>
        /// Same init, forward, log and wrap pattern as the RIB/IBAN pair.
        /// </summary>
        public string GetResultEdiRequete(string idFonctionnel, out int error)
        {
            try
            {
                _initAgent();
                return _agent.GetResultEdiRequete(idFonctionnel, out error);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }

        public string PostEdiRequete(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int errorCode)
        {
            try
            {
                _initAgent();
                return _agent.PostEdiRequete(declarationInfo, taxDebtor, body, out errorCode);
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, DeclarationAdaptorStringsBase.OperationFailure);
            }
        }
    }
}
