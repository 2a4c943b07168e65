using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    /// <summary>
    /// Base of the tabbed pages. Like BaseView it shows the view model's Title and drives the view
    /// model's lifecycle; its tabs (BaseViews) drive the view models they have of their own.
    /// </summary>
    public class BaseTabbedView : TabbedPage
    {
        private BaseViewModel ViewModel => BindingContext as BaseViewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!IsSet(TitleProperty))
            {
                this.SetBinding(TitleProperty, nameof(BaseViewModel.Title));
            }

            ViewModel?.Loaded();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel?.Resumed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel?.Suspended();
        }
    }
}
