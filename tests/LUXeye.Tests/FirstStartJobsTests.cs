using System.Linq;
using Plugin.Settings.Abstractions;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    public class FirstStartJobsTests
    {
        private static MasterDetailViewModel Menu => (MasterDetailViewModel)AppHarness.Presenter.RootMasterDetailPage.BindingContext;

        // Job 1: the agreement modal hides the menu until accepted; its links show their texts;
        // accepting stores it, and the next start does not ask again.
        [Fact]
        public void AgreementGateOpensTheMenuAndStaysAccepted()
        {
            var home = AppHarness.Start(AppType.User);
            var agreement = Assert.IsType<AgreementViewModel>(AppHarness.Top);
            Assert.False(Menu.IsMenuVisible);

            agreement.PrivacyPolicyCommand.Execute(null);
            AppHarness.Idle();
            var privacy = Assert.IsType<PrivacyAgreementViewModel>(AppHarness.Top);
            Assert.Contains("<", privacy.PrivacyAgreement);
            privacy.IReadCommand.Execute(null);
            AppHarness.Idle();
            agreement.TermsOfUseCommand.Execute(null);
            AppHarness.Idle();
            var terms = Assert.IsType<TermsOfUseViewModel>(AppHarness.Top);
            Assert.Contains("<", terms.TermsOfUse);
            terms.IReadCommand.Execute(null);
            AppHarness.Idle();
            Assert.Same(agreement, AppHarness.Top);

            Gates.Pass();

            Assert.True(Mvx.Resolve<ISettings>().GetValueOrDefault("AgreementsAccepted", false));
            Assert.IsNotType<AgreementViewModel>(AppHarness.Top);
            Assert.True(Menu.IsMenuVisible);
            AppHarness.Start(AppType.User, home);
            Assert.DoesNotContain("AgreementView", AppHarness.Screen);
        }

        // Job 2: the Admin app asks for the user after the agreement; an empty name is refused;
        // the saved user shows in the menu header and is edited later from Settings -> User.
        [Fact]
        public void UserProfileIsEnteredAtFirstStartAndEditedFromSettings()
        {
            AppHarness.Start();
            ((AgreementViewModel)AppHarness.Top).IAcceptCommand.Execute(null);
            AppHarness.Idle();
            var user = Assert.IsType<UserDetailsViewModel>(AppHarness.Top);
            Assert.False(Menu.IsMenuVisible);

            user.Name = "";
            user.Company = "Works";
            Assert.Equal("Name is required.", Assert.Single(user.ValidationResults).ErrorMessage);
            Assert.False(user.SaveCommand.CanExecute(null));

            user.Name = "Ada";
            user.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Ada", Menu.UserName);
            Assert.True(Menu.IsMenuVisible);
            Assert.IsType<HomeViewModel>(AppHarness.Top);

            Select("Settings");
            ((SettingsViewModel)AppHarness.Top).OpenUserInfoViewCommand.Execute(null);
            AppHarness.Idle();
            var edit = Assert.IsType<UserDetailsViewModel>(AppHarness.Top);
            Assert.Equal("Works", edit.Company);
            edit.Name = "Ada Byron";
            edit.SaveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Equal("Ada Byron", Menu.UserName);
            Assert.IsType<SettingsViewModel>(AppHarness.Top);
        }

        private static void Select(string title)
        {
            Menu.SelectedMenuItem = Menu.MenuItems.Single(i => i.Title == title);
            AppHarness.Idle();
        }
    }

    /// <summary>The first-start gates, passed as a user does: accept the agreement; in the Admin app enter a user.</summary>
    internal static class Gates
    {
        internal static void Pass(string name = "Ada Lovelace", string company = "Works")
        {
            ((AgreementViewModel)AppHarness.Top).IAcceptCommand.Execute(null);
            AppHarness.Idle();
            if (AppHarness.Top is UserDetailsViewModel user)
            {
                user.Name = name;
                user.Company = company;
                user.SaveCommand.Execute(null);
                AppHarness.Idle();
            }
        }
    }
}
