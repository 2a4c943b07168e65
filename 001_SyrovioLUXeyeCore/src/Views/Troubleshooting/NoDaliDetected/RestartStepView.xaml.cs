/*
 * Code-behind that only loads this step view's XAML layout when constructed.
 */
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.Troubleshooting.NoDaliDetected
{
    public partial class RestartStepView : Controls.BaseStepView
    {
        public RestartStepView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
