/*
 * Code-behind for a XAML view deriving from BaseView; its constructor only loads the markup.
 */
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class DeviceInfoView : BaseView
    {
        public DeviceInfoView()
        {
            // Builds the elements declared in XAML; named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
