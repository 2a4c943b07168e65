/*
 * Code-behind for a Xamarin.Forms view derived from BaseView that only loads its markup.
 */
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class CreateNetworkView : BaseView
    {
        public CreateNetworkView()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
