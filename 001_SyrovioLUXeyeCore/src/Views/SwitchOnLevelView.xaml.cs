/*
 * Code-behind for a compiled XAML view derived from BaseView that adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchOnLevelView : BaseView
    {
        public SwitchOnLevelView()
        {
            // Builds the controls declared in the markup; named elements are unset before this
            // runs.
            InitializeComponent();
        }
    }
}
