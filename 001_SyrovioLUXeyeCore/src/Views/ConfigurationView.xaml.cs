/*
 * Code-behind for a BaseView page whose layout comes entirely from compiled XAML.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationView : BaseView
    {
        public ConfigurationView()
        {
            // Builds the XAML-declared controls; named element fields stay null until this runs.
            InitializeComponent();
        }
    }
}
