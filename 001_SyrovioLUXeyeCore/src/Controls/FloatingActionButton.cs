using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    /// <summary>
    /// Round "add" button drawn by the platform renderer, which runs Command with a null parameter
    /// on a click.
    /// </summary>
    public class FloatingActionButton : View
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand),
            typeof(FloatingActionButton), null, BindingMode.OneWay);

        public FloatingActionButton()
        {
            WidthRequest = 56;
            HeightRequest = 56;
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
