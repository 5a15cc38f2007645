/*
 * Gets the TDFC declaration adaptor from the adaptor manager, serves a shell agent and a recording
 * TDFC agent over TCP remoting with AgentServer, and posts the same declaration twice. Before the
 * second post the agent is set to fail its next liveness check, and the test expects that post to
 * return the agent's id all the same. The fake agent answers the calls the test makes with fixed
 * values and throws NotSupportedException from the rest.
 */
using System;
using Eai.Services.Declarations.Adaptor;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Model;
using Xunit;

namespace Backend.Tests.Adaptors
{
    public class DeclarationAdaptorTests
    {
        /// <summary>
        /// Derives from MarshalByRefObject so AgentServer can publish this very instance by URI;
        /// the test keeps its own reference, so setting Restarted here changes what the remote
        /// calls see.
        /// </summary>
        private sealed class TdfcAgent : MarshalByRefObject, IDeclarationTdfcAdaptorAgent
        {
            /// <summary>Its next liveness check fails, as when the program's agents were restarted.</summary>
            public bool Restarted;
            public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo) { }
            public string PostTdfcDeclaration(DeclarationInfo info, TaxDebtorInfo debtor, string body, bool ediResponse) { return "TDFC-1"; }
            public string PostDeclaration(DeclarationTypeEnum type, DeclarationInfo info, TaxDebtorInfo debtor, string body) { throw new NotSupportedException(); }
            public string PostDeclarationV4(DeclarationTypeEnum type, DeclarationInfo info, TaxDebtorInfo debtor, string body) { throw new NotSupportedException(); }
            public void ShowDeclarations(int type) { }
            /// <summary>
            /// Clears Restarted before throwing, so exactly one check fails: with Restarted true
            /// the first call throws and sets it false, and the next call returns normally.
            /// </summary>
            public void TestAlive(string user) { if (Restarted) { Restarted = false; throw new InvalidOperationException("restarted"); } }
            public DeclarationStatusEnum GetDeclarationStatus(string id) { return DeclarationStatusEnum.ReceivedBySBM; }
            public string GetResultRibToIban(string id, out int error) { throw new NotSupportedException(); }
            public string PostRibToIban(DeclarationInfo info, TaxDebtorInfo debtor, string body, out int errorCode) { throw new NotSupportedException(); }
            public string GetResultEdiRequete(string id, out int error) { throw new NotSupportedException(); }
            public string PostEdiRequete(DeclarationInfo info, TaxDebtorInfo debtor, string body, out int errorCode) { throw new NotSupportedException(); }
        }

        /// <summary>A TDFC declaration posted by an outside caller, then another once the agent's liveness check has failed.</summary>
        [Fact]
        public void TdfcDeclarationPostedAfterAFailedLivenessCheckReachesTheAgentAgain()
        {
            // The adaptor is looked up by the interface's GUID before any agent is served; it is
            // only used inside the using block below.
            IDeclarationTdfcAdaptor adaptor = (IDeclarationTdfcAdaptor)new EaiAdaptorManager().GetAdaptor(typeof(IDeclarationTdfcAdaptor).GUID);
            DeclarationInfo info = new DeclarationInfo { Description = "TDFC 2025", Period = new Period("2025-01-01", "2025-12-31") };
            TaxDebtorInfo debtor = new TaxDebtorInfo { TaxDebtorId = "12345678200010", TaxDebtorName = "Societe" };
            TdfcAgent agent = new TdfcAgent();
            // Serve returns the same server, so both agents sit on one server; disposing it at the
            // end of the block disconnects both and frees their URIs for the other tests.
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(agent, IDeclarationTdfcAdaptorAgentRegistration.Uri))
            {
                Assert.Equal("TDFC-1", adaptor.PostTdfcDeclaration(info, debtor, "<Tdfc/>", false));
                agent.Restarted = true;
                // Same arguments as the first post; only the agent's one-shot failing liveness
                // check differs between the two calls.
                Assert.Equal("TDFC-1", adaptor.PostTdfcDeclaration(info, debtor, "<Tdfc/>", false));
            }
        }
    }
}
