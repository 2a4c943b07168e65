/*
 * Code-behind for a XAML troubleshooting step view based on BaseStepView, adding no logic of its
 * own.
 */
using Syrovio.LUXeye.Core.Controls;
using Xamarin.Forms.Xaml;



namespace Syrovio.LUXeye.Core.Views.Troubleshooting.DaliShortCut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckDaliLineStepView : BaseStepView
    {
        public CheckDaliLineStepView()
        {
            // Builds the elements declared in the XAML, compiled at build time as the attribute
            // requests.
            InitializeComponent();
        }
    }
}
