/*
 * Tabbed home page that returns to its first tab whenever it appears and, on Android, enables the
 * root master-detail swipe gesture only while visible. A back press on another tab returns to the
 * first tab; on the first tab, Android closes the app.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Platform;

using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Syrovio.LUXeye.Core.ViewPresenter;
using Syrovio.LUXeye.Core.Views.HomeTabs;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class HomeView : BaseTabbedView
    {
        public HomeView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                Mvx.Resolve<MasterDetailViewPresenter>().RootMasterDetailPage.IsGestureEnabled = true;
            }

            GoHome();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                var rootMasterDetailPage = Mvx.Resolve<MasterDetailViewPresenter>().RootMasterDetailPage;
                // Skips the change when the presenter has no root page.
                if (rootMasterDetailPage != null)
                {
                    rootMasterDetailPage.IsGestureEnabled = false;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage == Children[0])
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                     Mvx.Resolve<IAndroidUtils>().CloseApp();

                }
            }
            else
            {
                CurrentPage = Children[0];
                // Returning true marks the press as handled, so the default back navigation does
                // not run.
                return true;

            }

            return base.OnBackButtonPressed();
        }

        public void GoHome()
        {
			// Needs at least one tab, since Children[0] throws on an empty list.
			CurrentPage = Children[0];
        }
    }
}
