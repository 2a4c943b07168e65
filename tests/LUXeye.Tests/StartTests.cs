using Syrovio.LUXeye.Core.ViewModels;
using Xunit;

namespace LUXeye.Tests
{
    public class StartTests
    {
        // A first start shows the master-detail page with the agreement as a modal on top.
        [Fact]
        public void FirstStartShowsTheAgreementOverTheMasterDetailPage()
        {
            AppHarness.Start();

            Assert.IsType<AgreementViewModel>(AppHarness.Top);
            Assert.Contains("MasterDetailView", AppHarness.Screen);
            Assert.Contains("modal NavigationPage", AppHarness.Screen);
            Assert.Contains("AgreementView", AppHarness.Screen);
        }
    }
}
