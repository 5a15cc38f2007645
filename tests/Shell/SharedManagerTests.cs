using System;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Model.Shared;
using Xunit;

namespace Backend.Tests.Shell
{
    public class SharedManagerTests
    {
        [Fact]
        public void PortalLoginsAndEventsAreStoredInTheCacheDatabase()
        {
            IEaiSharedManager shared = EaiCacheContainer.MainManager.SharedManager;
            string service = "TestService" + Guid.NewGuid().ToString("N").Substring(0, 8);

            shared.CreateLogin(service, "demo", "secret", true);
            EaiLogin login = shared.GetLoginByServiceName(service);
            Assert.Equal("demo", login.Login);
            Assert.Equal("secret", login.DecryptPassword);

            login.ModifyLogin(service, "demo2", "other", true);
            Assert.Equal("other", shared.GetLoginByServiceName(service).DecryptPassword);

            EaiEventLog logged = shared.LogEvent("PostArchive", "caller-1", service, EaiEventLogSeverityEnum.Warning, "refused");
            Assert.Equal("refused", shared.GetEventLog(logged.SBMId).Description);
        }
    }
}
