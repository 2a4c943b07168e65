/*
 * Code-behind for a user details page that loads its XAML and ignores the back button while its
 * bound view model is modal.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class UserDetailsView
    {
        public UserDetailsView()
        {
            this.InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // When modal, disable the back button to avoid problems.
            var viewModel = this.BindingContext as ViewModels.UserDetailsViewModel;
            if (viewModel != null && viewModel.IsModal)
            {
                // Returning true marks the press as handled, so the page stays open.
                return true;
            }

            // Any other binding context falls through to the default back behaviour.
            return base.OnBackButtonPressed();
        }
    }
}
