/*
 * Code-behind for a BaseView-derived XAML view that only loads its markup.
 */
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views.HomeTabs
{
    public partial class ControlTabView : BaseView
    {
        public ControlTabView()
        {
            // Builds the controls declared in the paired XAML; named elements exist only after
            // this call.
            InitializeComponent();
			
        }
    }
}
