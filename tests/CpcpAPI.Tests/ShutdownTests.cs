using System.ComponentModel;
using System.Reflection;
using System.Threading;
using CpcpAPI;
using CpcpServiceStandIn;
using Xunit;

namespace CpcpAPI.Tests
{
    /// <summary>
    /// Stops a stand-in of its own, so it runs apart from the "Stand-in" collection.
    /// </summary>
    [Collection("Shutdown")]
    public class ShutdownTests
    {
        [Fact]
        public void StoppingTheServiceNotifiesApplicationsAndStopsTheirKeepalive()
        {
            CpcpStandInService service = new CpcpStandInService();
            service.Start();
            TestApplication app = new TestApplication("Shutdown", null, false);
            object cpcpService = typeof(Cpcp).GetField("cpcpSvc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.cpcp);
            BackgroundWorker keepalive = (BackgroundWorker)typeof(CpcpService).GetField("keepaliveBW", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cpcpService);
            Assert.True(keepalive.IsBusy);

            service.Stop();
            app.Next("Shutdown");
            SpinWait.SpinUntil(() => !keepalive.IsBusy, 5000);
            Assert.False(keepalive.IsBusy);

            // With no service, registering gets through validation and fails in ConfigureClient.
            CpcpException e = Assert.Throws<CpcpException>(() => new TestApplication("Late", null, false));
            Assert.Contains(e.Message, new[] { "ConfigureClient failed", "Cannot communicate with the Cpcp service." });
        }
    }
}
