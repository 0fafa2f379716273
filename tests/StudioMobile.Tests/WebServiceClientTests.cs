using System;
using System.Linq;
using System.Threading.Tasks;
using EvdaVia.MobileWebService;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// The web service client the jobs call through, as MainViewPage uses it: several calls at once.
    /// </summary>
    public class WebServiceClientTests
    {
        [Fact]
        public void CallsMadeAtOnceAllComplete()
        {
            SwQtMobileWebServiceClient client = SwQtMobileWebServiceClient.CreateServiceClient("localhost", Harness.StubPort);
            for (int intRound = 0; intRound < 10; intRound++)
            {
                Task<string>[] calls = Enumerable.Range(0, 4).Select(i => Task.Run(() => client.GetServiceVersion())).ToArray();
                Assert.True(Task.WaitAll(calls, TimeSpan.FromSeconds(30)), "a call never completed");
                Assert.All(calls, c => Assert.StartsWith("MobileWebService", c.Result));
            }
        }
    }
}
