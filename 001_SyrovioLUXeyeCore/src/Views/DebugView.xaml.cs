/*
 * Code-behind for a XAML page built on BaseView, whose constructor just loads the layout declared
 * in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using Syrovio.LUXeye.Core.Services;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Views;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugView : BaseView
    {
        public DebugView()
        {
            // Loads the XAML layout, so named elements from the markup can be used only after this
            // call.
            InitializeComponent();
        }
    }
}
