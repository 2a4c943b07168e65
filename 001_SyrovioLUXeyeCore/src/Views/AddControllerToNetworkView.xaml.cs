/*
 * XAML page code-behind, derived from BaseView, that builds its markup-defined UI when
 * constructed.
 */
using Syrovio.LUXeye.Core.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class AddControllerToNetworkView : BaseView
    {
        public AddControllerToNetworkView()
        {
            // Creates the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
