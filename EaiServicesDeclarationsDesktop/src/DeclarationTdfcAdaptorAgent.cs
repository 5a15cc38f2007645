/*
 * Publishes DeclarationTdfcAdaptorAgent as a remoting singleton at
 * IDeclarationTdfcAdaptorAgentRegistration.Uri, serving both IDeclarationTdfcAdaptorAgent and
 * IDeclarationAdaptorAgent over one EdiVatDesktopService that Register stores in a static field.
 * Every declaration post, whichever interface method it comes through, goes to
 * PostTdfcDeclaration, and any declaration type argument is not used. Register must run before any
 * remote call. Unlike DeclarationAdaptorAgent.Register, it leaves the thread's apartment state
 * alone.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Eai.Shell.Adaptor;
using Eai.Shell.Desktop.Main;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using System.Runtime.Remoting;
using System.Security.Principal;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Desktop
{
    internal class DeclarationTdfcAdaptorAgent : MarshalByRefObject, IDeclarationTdfcAdaptorAgent, IDeclarationAdaptorAgent
    {
        /// <summary>
        /// Set only by Register and read by the instance that remoting creates; it is a separate
        /// field from DeclarationAdaptorAgent's, so each agent's Register has to be called for that
        /// agent to work.
        /// </summary>
        private static EdiVatDesktopService _desktopService;

        public DeclarationTdfcAdaptorAgent()
        {
        }

        public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
        {
            _desktopService.Initialize(applicationInfo, portalInfo);
        }

        #region IDeclarationAdaptorAgent Members

        /// <summary>
        /// The type is not used; the post always goes out as a Tdfc declaration with ediResponse
        /// false.
        /// </summary>
        public string PostDeclaration(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
        {
            _desktopService.DisplayUI();
            return _desktopService.PostTdfcDeclaration(declarationInfo, taxDebtor, body, false);
        }

        /// <summary>
        /// The only entry point where the caller chooses ediResponse; PostDeclaration and
        /// PostDeclarationV4 both pass false.
        /// </summary>
        public string PostTdfcDeclaration(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool ediResponse)
        {
            _desktopService.DisplayUI();
            return _desktopService.PostTdfcDeclaration(declarationInfo, taxDebtor, body, ediResponse);
        }
        public string PostDeclarationV4(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
        {
            _desktopService.DisplayUI();

            return _desktopService.PostTdfcDeclaration(declarationInfo, taxDebtor, body, false);
        }
        /// <summary>
        /// The int type is not passed on; the service shows its declaration list after DisplayUI.
        /// </summary>
        public void ShowDeclarations(int type)
        {
            _desktopService.DisplayUI();
            _desktopService.ShowDeclarations();
        }

        /// <summary>
        /// RibToIban and the v4 calls below forward unchanged, without DisplayUI, handing the
        /// service's integer code back through the out parameter.
        /// </summary>
        public string GetResultRibToIban(string idFonctionnel, out int error)
        {
            return _desktopService.GetResultRibToIban(idFonctionnel, out error);
        }

        public string PostRibToIban(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int errorCode)
        {
            return _desktopService.PostRibToIban(declarationInfo, taxDebtor, body, out errorCode);
        }

        public DeclarationStatusEnum GetDeclarationStatus(string id)
        {
            DeclarationStatusEnum status = DeclarationStatusEnum.Invalide;
            try
            {
                EdiDeclaration declaration = _desktopService.GetDeclaration(id);
                // Maps the status by name to the member of the same name. Any failure, a status
                // that DeclarationStatusEnum lacks too, returns Invalide.
                status = (DeclarationStatusEnum)Enum.Parse(typeof(DeclarationStatusEnum), declaration.Status.ToString(), true);
            }
            catch
            {
                // return default value in case of problem
            }
            return status;
        }

        #endregion

        /// <summary>
        /// Must run before the first client call, since every instance reads the static service it
        /// assigns; the singleton object is created by the remoting layer on first use.
        /// </summary>
        public static void Register(EdiVatDesktopService desktopService)
        {
            _desktopService = desktopService;

            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(DeclarationTdfcAdaptorAgent),
                IDeclarationTdfcAdaptorAgentRegistration.Uri,
                WellKnownObjectMode.Singleton);

        }

        /// <summary>
        /// Throws a plain Exception unless name equals this process's USERNAME environment
        /// variable, compared case-sensitively; a normal return tells the caller the agent is
        /// reachable and the names match.
        /// </summary>
        public void TestAlive(string name)
        {
            if (name != Environment.GetEnvironmentVariable("USERNAME"))
                throw new Exception();
        }

        #region Adaptor v4
        public string GetResultEdiRequete(string idFonctionnel, out int error)
        {
            return _desktopService.GetResultEdiRequete(idFonctionnel, out error);
        }
        public string PostEdiRequete(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int errorCode)
        {
            return _desktopService.PostEdiRequete(declarationInfo, taxDebtor, body, out errorCode);
        }
        #endregion
    }
}
