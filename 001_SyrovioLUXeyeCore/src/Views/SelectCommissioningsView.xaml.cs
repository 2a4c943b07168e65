/*
 * Code-behind for a XAML-compiled page derived from BaseView; the constructor only builds the
 * layout declared in the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCommissioningsView : BaseView {

        public SelectCommissioningsView() {
            // Named XAML elements stay null until this call, so any code using them must come
            // after it.
            InitializeComponent();
        }
    }
}
