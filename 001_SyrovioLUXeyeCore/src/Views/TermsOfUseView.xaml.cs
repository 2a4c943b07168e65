/*
 * Code-behind for a compiled-XAML view that passes the view's own binding context to its web view
 * whenever that context changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsOfUseView : BaseView
    {
        public TermsOfUseView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Each change replaces the web view's context, so both bind to the same object.
            this.TermsOfUseWebView.BindingContext = this.BindingContext;
        }
    }
}
