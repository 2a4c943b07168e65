/*
 * Loads the page layout from its XAML, then removes the page icon on Android only.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views.Testing
{
    public partial class MainTestView : BaseView
    {
        public MainTestView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                // Comes after InitializeComponent so it overrides any icon the XAML assigned.
                Icon = null;
            }
        }
    }
}
