/*
 * Xamarin.Forms view derived from BaseView, with its layout built from XAML.
 */
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.ConfigurationWizard
{
    public partial class SaveConfigurationView : BaseView
    {
        public SaveConfigurationView()
        {
            // Builds the XAML-declared elements, so they exist only after this call.
            this.InitializeComponent();
        }
    }
}
