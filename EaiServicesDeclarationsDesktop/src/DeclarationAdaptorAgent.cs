/*
 * Exposes a desktop declaration service to other processes through .NET Remoting. Register stores
 * an EdiVatDesktopService in a static field and publishes DeclarationAdaptorAgent as a singleton
 * well-known object at IDeclarationAdaptorAgentRegistration.Uri. Each remote call then reaches an
 * instance that forwards to that shared service, so Register must run before any client call. The
 * posting and display methods call DisplayUI first. Declaration types are converted by name into
 * EdiDeclarationDeclarationTypeEnum before posting.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Eai.Shell.Adaptor;
using Eai.Shell.Desktop.Main;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using System.Threading;
using System.Runtime.Remoting;
using System.Security.Principal;
using Eai.Services.Declarations.Model.Declaration;

namespace Eai.Services.Declarations.Desktop
{
    internal class DeclarationAdaptorAgent : MarshalByRefObject, IDeclarationAdaptorAgent
    {
        /// <summary>
        /// Static so that the instance created by the remoting layer sees the service set by
        /// Register; until Register runs it is null and every forwarding method fails with a
        /// NullReferenceException.
        /// </summary>
        private static EdiVatDesktopService _desktopService;

        public DeclarationAdaptorAgent()
        {
        }

        public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
        {
            _desktopService.Initialize(applicationInfo, portalInfo);
        }

        #region IDeclarationAdaptorAgent Members

        /// <summary>
        /// The type is converted by name first, so a DeclarationTypeEnum member with no namesake in
        /// EdiDeclarationDeclarationTypeEnum throws ArgumentException to the caller; the last
        /// argument is false here and true in PostDeclarationV4.
        /// </summary>
        public string PostDeclaration(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
        {
            _desktopService.DisplayUI();


            return _desktopService.PostDeclaration(DeclarationEnumToVallaraEnum(type), declarationInfo, taxDebtor, body, false);
        }

        public string PostDeclarationV4(DeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body)
        {
            _desktopService.DisplayUI();

            return _desktopService.PostDeclaration(DeclarationEnumToVallaraEnum(type), declarationInfo, taxDebtor, body, true);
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
        /// The RibToIban calls forward directly, without DisplayUI, and hand the service's integer
        /// code back through the out parameter.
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
            // Returned when the lookup fails or DeclarationStatusEnum has no member of the
            // status's name, so a caller gets Invalide instead of an exception.
            DeclarationStatusEnum status = DeclarationStatusEnum.Invalide;
            try
            {
                EdiDeclaration declaration = _desktopService.GetDeclaration(id);
                // The status maps by name to the member of the same name.
                status = (DeclarationStatusEnum)Enum.Parse(typeof(DeclarationStatusEnum),declaration.Status.ToString(),true) ;
            }
            catch
            {
                // return default value in case of problem
            }
            return status;
        }

        #endregion

        /// <summary>
        /// Must run before the first remote call, because it sets the static service that every
        /// instance uses; the apartment step below acts only on the thread that calls Register.
        /// </summary>
        public static void Register(EdiVatDesktopService desktopService)
        {
            #region need STA for OPENFILEDIALOG
            // OpenFileDialog requires an STA thread. TrySetApartmentState only succeeds if the
            // thread has not yet been started or set to MTA, and a failure is ignored (Mono throws
            // for a started thread where .NET returns false).
            Thread t = Thread.CurrentThread;
            try { t.TrySetApartmentState(ApartmentState.STA); } catch (ThreadStateException) { }
            t.GetApartmentState();
            #endregion
            _desktopService = desktopService;

            // In Singleton mode one server object answers all clients, and the remoting layer
            // creates it on first use through the empty public constructor.
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(DeclarationAdaptorAgent),
                IDeclarationAdaptorAgentRegistration.Uri, 
                WellKnownObjectMode.Singleton);
            
        }

        /// <summary>
        /// Throws a plain Exception when name differs from this process's USERNAME environment
        /// variable and returns normally otherwise, so a successful call shows both that the object
        /// is reachable and that the user names match; the comparison is case-sensitive.
        /// </summary>
        public void TestAlive(string name)
        {
            if (name != Environment.GetEnvironmentVariable("USERNAME"))
                throw new Exception();
        }

        /// <summary>
        /// Maps by member name with a case-sensitive Enum.Parse, so a member named A becomes
        /// EdiDeclarationDeclarationTypeEnum.A, and a name missing from that enum throws
        /// ArgumentException.
        /// </summary>
        static public EdiDeclarationDeclarationTypeEnum DeclarationEnumToVallaraEnum(DeclarationTypeEnum type)
        {
            return (EdiDeclarationDeclarationTypeEnum)Enum.Parse(typeof(EdiDeclarationDeclarationTypeEnum), type.ToString());
        }

        #region Adaptor v4
        /// <summary>
        /// Both v4 methods forward unchanged, without DisplayUI, returning the service's string and
        /// passing its integer code back through the out parameter.
        /// </summary>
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
