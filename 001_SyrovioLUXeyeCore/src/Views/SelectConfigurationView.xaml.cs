/*
 * Code-behind with no logic of its own; the constructor only loads the compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectConfigurationView : BaseView
    {
        public SelectConfigurationView()
        {
            InitializeComponent();
        }
    }
}
