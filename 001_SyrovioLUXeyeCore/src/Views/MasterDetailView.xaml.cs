/*
 * Xamarin.Forms master-detail page that binds its title to the view model's Title and calls Loaded
 * on a new BaseViewModel binding context and Resumed each time the page appears.
 */
using Xamarin.Forms;
using Syrovio.LUXeye.Core.ViewModels;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class MasterDetailView : MasterDetailPage
    {
        public MasterDetailView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The "Title" path resolves against whatever object is now the binding context.
            this.SetBinding(Page.TitleProperty, "Title");

            (this.BindingContext as BaseViewModel)?.Loaded();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (this.BindingContext as BaseViewModel)?.Resumed();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
