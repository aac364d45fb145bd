using System.IO;
using Quartz.Impl;
using UConnector.Server;
using UConnector.Server.Licensing;
using Xunit;

namespace UConnector.Tests
{
    public class ServerStartTests
    {
        [Fact]
        public void StartStopsAtTheLicenceCheckWithOrWithoutAKey()
        {
            new ShelvedService().Start();
            Assert.False(StdSchedulerFactory.GetDefaultScheduler().IsStarted);
            Assert.Equal(LicenseStatus.KeyMissing, LicensingService.AuthenticateLicense().LicenseStatus);

            File.WriteAllText("uConnector.key", "ABCD-EFGH");
            try
            {
                Assert.Equal(LicenseStatus.InvalidKey, LicensingService.AuthenticateLicense().LicenseStatus);
            }
            finally
            {
                File.Delete("uConnector.key");
            }
        }
    }
}
