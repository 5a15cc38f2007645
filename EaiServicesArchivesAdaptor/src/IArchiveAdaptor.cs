using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;

using Eai.Shell.Adaptor;

// Tous les appels principaux effectués par les applications liés aux Archives légales sont défini ici
using Eai.Services.Archives.Protocol;

using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;

namespace Eai.Services.Archives.Adaptor{
  // IArchiveAdaptor représente l'interface de l'adaptateur Archives disponible via COM/Automation
  [Guid("5BCE03DE-88A8-F014-7BBD-9CF34567A680")]
  public interface IArchiveAdaptor: IEaiAdaptor{
    // Archive le document
    void PostArchive(string IdAppelant,ArchivesInfo archive);
		int   GetArchiveState(string idAppelant);
    
    TaxDebtorInfoArchive CreateTaxDebtorInfo();
    PeriodArchive CreatePeriod(string beginStr,string endStr);
    ArchivesInfo CreateArchiveInfo();
    
  }

  public class ArchiveAdaptor:EaiAdaptor,IArchiveAdaptor{
		//---------------------------- Utiltaire pour la connexion ---------------------------
		static IArchivesAdaptorAgent                        _agent;
		static System.Runtime.Remoting.Channels.Tcp.TcpClientChannel _clientChannel;
  
    public override Version Version {get{ return new Version(1,0);}}

    // Crée l'object ArchiveAdaptor 
    public ArchiveAdaptor(EaiAdaptorManager manager):base(manager){}

    // Returne le nom "interne" de l'Adaptateur
    public override string Name{get{return "EDI Archives Adaptor";}}

    // Retourne le nom localisé de l'Adaptateur (ici en français)
    public override string LocalizedName{get{return "Adaptateur pour les Archives légales";}}

    // Retourne la description localisée de l'Adaptateur (ici en français)
    public override string Description{ get{
      return "Cet adaptateur permet aux applications d'archiver des documents légaux et fiscaux.";
    }}
  
		//Initialise la connexion à l'agent distant
		void _initAgent()
		{
			//tester la connexion
			if (_agent != null)
			{
				try
				{
					// Probes the cached proxy so a dead agent is detected before use rather than
					// mid-call.
					_agent.TestAlive();
				}
				catch (Exception e)
				{
					VallaraLog.Exception(e);
					// Drops the old channel so a fresh one can be created and registered below;
					// the null agent then forces a reconnect.
					_agent=null;
					if (ChannelServices.GetChannel(_clientChannel.ChannelName) == _clientChannel)
						ChannelServices.UnregisterChannel(_clientChannel);
				}
			}

			//Si la connexion a échouée
			if (_agent==null)	{
				// Starts the host application before reconnecting, since the agent lives in that
				// process.
				Manager.LaunchEaiApplication();
				_clientChannel = new System.Runtime.Remoting.Channels.Tcp.TcpClientChannel();
				// Registers only when no channel of that name exists, as registering a second one
				// with the same name throws.
				if(ChannelServices.GetChannel(_clientChannel.ChannelName) == null){
					 ChannelServices.RegisterChannel(_clientChannel, false);
				}
				_agent = (IArchivesAdaptorAgent ) Eai.Shell.Kernel.EaiRemoting.CreateClientAgent( typeof(IArchivesAdaptorAgent),     IArchivesAdaptorAgentRegistration.Uri);
			}
			
			// Runs on every call, including with a cached agent, so the agent always holds the
			// manager's current application and portal info.
			_agent.Initialize(Manager.ApplicationInfo,Manager.PortalInfo);
		}

    /// <summary>
    /// Archive le document
    /// </summary>
    /// <param name="IdAppelant">Identifiant de l'appelant</param>
    /// <param name="archive">Le document à archiver</param>
    public void PostArchive(string IdAppelant,ArchivesInfo archive){
			try
			{
				// Trims the working set before the possibly costly reconnect and remote call.
				VallaraMemory.TrimWorkingSet();
				//Traitement avec l'agent
				_initAgent();
				//Archives
				_agent.PostArchive(IdAppelant,archive);
			}
			catch (Exception e)
			{
				// Logged here and rethrown wrapped, so COM callers get one exception type whatever
				// failed.
				VallaraLog.Exception(e);
				throw new VallaraException(e,"");
			}


    }

		public int GetArchiveState(string IdAppelant){
			// Always returns 0 whatever caller id is given; no state is queried.
			return 0;		
		}


    #region Function d'appels ArchivesInfo
    /// <summary>
    /// Creer un ArchiveInfo
    /// </summary>
    public ArchivesInfo CreateArchiveInfo(){
      return new ArchivesInfo();
    }
    
    /// <summary>
    /// Creer une Periode d'Archivage
    /// </summary>
    /// <param name="beginStr">Jour de début</param>
    /// <param name="endStr">Jour de fin</param>
    public PeriodArchive CreatePeriod(string beginStr, string endStr){
      return new PeriodArchive(beginStr,endStr);
    }
    
    /// <summary>
    /// Creer une fiche de renseignements d'un débiteur
    /// </summary>
    /// <returns>Crée et retourne l'object TaxDebtorInfoArchive afin de remplir les champs (TaxDebtorName,TaxDebtorEmail,...)</returns>
    public TaxDebtorInfoArchive CreateTaxDebtorInfo(){
      return new TaxDebtorInfoArchive();
    }
    #endregion
    
	}

	/// <summary>
	/// Contract the remote agent exposes; TestAlive serves only as a liveness probe.
	/// </summary>
	public interface IArchivesAdaptorAgent		{
		void Initialize(EaiApplicationInfo applicationInfo,EaiPortalInfo portalInfo);
		void PostArchive(string IdAppelant,ArchivesInfo archive);
		void TestAlive();
	}


}
