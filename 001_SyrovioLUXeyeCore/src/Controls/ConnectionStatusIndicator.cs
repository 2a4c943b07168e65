/*
 * Colours a full-size BoxView from two bindable inputs. Both change callbacks call UpdateColor,
 * which recomputes the colour from the current values, so the two can be set in either order.
 */
using Syrovio.LUXeye.Core.Contracts;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    /// <summary>
    /// Thin bar at the top of a page: its colour tells the active controller's state, and while
    /// WorkingProgress is true (a scan, for example) it shows the busy colour instead.
    /// </summary>
    public class ConnectionStatusIndicator : ContentView
    {
        private static readonly Color OnlineColor = Color.FromRgb(76, 175, 80);
        private static readonly Color DemoColor = Color.FromRgb(33, 150, 243);

        public static readonly BindableProperty DeviceStateProperty = BindableProperty.Create(nameof(DeviceState),
            typeof(ControllerState), typeof(ConnectionStatusIndicator), ControllerState.Offline,
            propertyChanged: (bindable, value, newValue) => ((ConnectionStatusIndicator)bindable).UpdateColor());

        public static readonly BindableProperty WorkingProgressProperty = BindableProperty.Create(nameof(WorkingProgress),
            typeof(bool), typeof(ConnectionStatusIndicator), false,
            propertyChanged: (bindable, value, newValue) => ((ConnectionStatusIndicator)bindable).UpdateColor());

        private readonly BoxView _bar;

        public ConnectionStatusIndicator()
        {
            _bar = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Content = _bar;
            // Change callbacks do not run for default values, so this call gives the bar its
            // colour for the default Offline state.
            UpdateColor();
        }

        public ControllerState DeviceState
        {
            get { return (ControllerState)GetValue(DeviceStateProperty); }
            set { SetValue(DeviceStateProperty, value); }
        }

        public bool WorkingProgress
        {
            get { return (bool)GetValue(WorkingProgressProperty); }
            set { SetValue(WorkingProgressProperty, value); }
        }

        private void UpdateColor()
        {
            // The busy colour hides the state colour. When WorkingProgress turns false, the stored
            // DeviceState colour returns at once.
            if (WorkingProgress)
            {
                _bar.Color = Styles.SyrovioColor;
                return;
            }

            switch (DeviceState)
            {
                case ControllerState.Online:
                    _bar.Color = OnlineColor;
                    break;
                case ControllerState.Demo:
                    _bar.Color = DemoColor;
                    break;
                // Offline and any other state share the divider colour.
                default:
                    _bar.Color = Styles.DividerDarkColor;
                    break;
            }
        }
    }
}
