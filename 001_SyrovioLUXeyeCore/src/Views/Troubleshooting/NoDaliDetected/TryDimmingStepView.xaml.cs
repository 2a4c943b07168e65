/*
 * Code-behind for a troubleshooting step view that derives from BaseStepView and loads its XAML
 * layout.
 */
using Syrovio.LUXeye.Core.Controls;

namespace Syrovio.LUXeye.Core.Views.Troubleshooting.NoDaliDetected
{
    public partial class TryDimmingStepView : BaseStepView
    {
        public TryDimmingStepView()
        {
            // Builds the paired XAML markup, so its named controls exist only after this call.
            InitializeComponent();
        }
    }
}
