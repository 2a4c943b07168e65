using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class ConfigurationBaseView : ContentView
    {
    }
}
