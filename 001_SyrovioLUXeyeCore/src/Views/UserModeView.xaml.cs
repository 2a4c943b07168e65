namespace Syrovio.LUXeye.Core.Views
{
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// User Mode View class that shows a placeholder message
    /// </summary>
    public partial class UserModeView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserModeView"/> class
        /// </summary>
        public UserModeView()
        {
            // Builds the centred "Not implemented!" label from the XAML; the page has no other
            // content.
            InitializeComponent ();
        }
    }
}
