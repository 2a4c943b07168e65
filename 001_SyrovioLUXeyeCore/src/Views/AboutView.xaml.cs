namespace Syrovio.LUXeye.Core.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Shows the about page with buttons to the licenses and the privacy agreement
    /// </summary>
    public partial class AboutView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutView"/> class
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overrode this method to pass the ViewModel to the WebView source
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Hands the page's view model straight to the web view, so its AboutPage binding goes
            // through the HtmlSource converter against that same context.
            this.AboutWebView.BindingContext = this.BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
