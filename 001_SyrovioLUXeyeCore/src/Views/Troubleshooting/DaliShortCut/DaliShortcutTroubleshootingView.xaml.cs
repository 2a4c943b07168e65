/*
 * Code-behind for a XAML troubleshooting view based on BaseView; its constructor only loads the
 * markup.
 */
using Syrovio.LUXeye.Core.Controls;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.Troubleshooting.DaliShortCut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaliShortcutTroubleshootingView : BaseView
    {
        public DaliShortcutTroubleshootingView()
        {
            // Creates the elements declared in the compiled XAML before any named element can be
            // used.
            InitializeComponent();
        }
    }
}
