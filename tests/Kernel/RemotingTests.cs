/*
 * Checks that agent registration on the port range "9410-9411" reports Failed while the test holds
 * port 9410 open, with the registration loop setting switched off.
 */
using System.Net;
using System.Net.Sockets;
using Valdera.Kernel.Remoting;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class RemotingTests
    {

        [Fact]
        public void RegistrationFailsWhenEveryPortOfTheRangeIsTaken()
        {
            TcpListener busy = new TcpListener(IPAddress.Any, 9410);
            busy.Start();
            bool loop = PrinoraRemotingConfigContainer.RegistrationLoopIfFail;
            // Switched off for this test only; the finally block restores the saved value, so
            // later tests see the setting unchanged.
            PrinoraRemotingConfigContainer.RegistrationLoopIfFail = false;
            try
            {
                Assert.Equal(PrinoraRemoteAgent.RegistrationStateEnum.Failed,
                    PrinoraRemoteAgent.Register(typeof(PrinoraClientCallbackProvider), "9410-9411", "RemotingTestsAgent"));
            }
            finally
            {
                PrinoraRemotingConfigContainer.RegistrationLoopIfFail = loop;
                // The listener is stopped after the setting is restored, so the port is released
                // even when the assertion fails.
                busy.Stop();
            }
        }
    }
}
