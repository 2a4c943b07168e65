/*
 * Code-behind whose constructor only loads the view's XAML-defined layout; everything else comes
 * from BaseView.
 */
namespace Syrovio.LUXeye.Core.Views
{
    public partial class AdvancedLightCalibrationLuxEyeSView : BaseView
    {
        public AdvancedLightCalibrationLuxEyeSView()
        {
            this.InitializeComponent();
        }
    }
}
