using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyAgreementView : BaseView
    {
        public PrivacyAgreementView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The WebView's Source binding reads PrivacyAgreement from this context, so it is
            // reassigned whenever the page's context changes.
            this.PrivacyAgreementWebView.BindingContext = this.BindingContext;
        }
    }
}
