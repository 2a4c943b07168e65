/*
 * Code-behind for a calibration page that only builds the controls declared in its XAML markup.
 */
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class AdvancedLightCalibrationView : BaseView
    {
        public AdvancedLightCalibrationView()
        {
            InitializeComponent();
        }
    }
}
