using System;
using System.Collections.Generic;
using Eai.Services.Archives.Adaptor;
using Eai.Services.Archives.Protocol;
using Eai.Shell.Adaptor;
using Eai.Shell.Model;
using Xunit;

namespace Backend.Tests.Adaptors
{
    public class ArchiveAdaptorTests
    {
        private sealed class ArchivesAgent : MarshalByRefObject, IArchivesAdaptorAgent
        {
            public readonly List<string> Calls = new List<string>();
            public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo) { Calls.Add("Initialize " + applicationInfo.Name); }
            public void PostArchive(string id, ArchivesInfo archive) { Calls.Add("PostArchive " + id + " " + archive.Period.Begin.ToString("yyyy-MM-dd")); }
            public void TestAlive() { }
        }

        [Fact]
        public void ArchiveAdaptorFoundByTheManagerPostsTheArchiveToTheProgramsAgent()
        {
            ArchivesAgent agent = new ArchivesAgent();
            using (new AgentServer().Serve(new ShellAgent(), IEaiShellAdaptorAgentRegistration.Uri).Serve(agent, IArchivesAdaptorAgentRegistration.Uri))
            {
                EaiAdaptorManager manager = new EaiAdaptorManager();
                manager.ApplicationInfo.Name = "caller";
                IArchiveAdaptor adaptor = (IArchiveAdaptor)manager.GetAdaptor(typeof(IArchiveAdaptor).GUID);
                ArchivesInfo info = adaptor.CreateArchiveInfo();
                info.Period = adaptor.CreatePeriod("2026-01-01", "2026-03-31");
                adaptor.PostArchive("id", info);
            }
            Assert.Equal(new[] { "Initialize caller", "PostArchive id 2026-01-01" }, agent.Calls);
        }
    }
}
