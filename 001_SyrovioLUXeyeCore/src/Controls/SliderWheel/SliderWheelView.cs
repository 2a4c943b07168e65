/*
 * Declares only bindable properties; there is no layout or logic here. Values are stored as given:
 * nothing clamps LightIntensity to MinValue..MaxValue or checks that MinValue does not exceed
 * MaxValue. LightIntensity defaults to SliderWheelConsts.MinValue, the same constant MinValue
 * defaults to, so a new wheel starts at the bottom of its default range. LightIntensity is the
 * only two-way property; every other property is a one-way input, and Command defaults to null.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls.SliderWheel
{
    /// <summary>
    /// Round light level control drawn by the platform renderer: the ring sets LightIntensity
    /// between MinValue and MaxValue, the centre button (shown by Type and IsButtonVisible) runs
    /// Command.
    /// </summary>
    public class SliderWheelView : View
    {
        /// <summary>
        /// Two-way by default, so a bound level receives the values the user drags to.
        /// </summary>
        public static readonly BindableProperty LightIntensityProperty = BindableProperty.Create("LightIntensity", typeof(int),
            typeof(SliderWheelView), SliderWheelConsts.MinValue, BindingMode.TwoWay);

        /// <summary>
        /// This is one-way, so the view never writes a checked state back to its source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool),
            typeof(SliderWheelView), false, BindingMode.OneWay);

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string),
            typeof(SliderWheelView), string.Empty, BindingMode.OneWay);

        /// <summary>
        /// The default type is OnOffSlider.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create("Type", typeof(SliderWheelType),
            typeof(SliderWheelView), SliderWheelType.OnOffSlider, BindingMode.OneWay);

        /// <summary>
        /// The centre button is visible by default.
        /// </summary>
        public static readonly BindableProperty IsButtonVisibleProperty = BindableProperty.Create("IsButtonVisible", typeof(bool),
            typeof(SliderWheelView), true, BindingMode.OneWay);

        /// <summary>
        /// A new range does not adjust a LightIntensity that is already set, even if that value now
        /// falls outside it.
        /// </summary>
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int),
            typeof(SliderWheelView), SliderWheelConsts.MinValue, BindingMode.OneWay);

        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int),
            typeof(SliderWheelView), SliderWheelConsts.MaxValue, BindingMode.OneWay);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand),
            typeof(SliderWheelView), null, BindingMode.OneWay);

        public int LightIntensity
        {
            get { return (int)GetValue(LightIntensityProperty); }
            set { SetValue(LightIntensityProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public SliderWheelType Type
        {
            get { return (SliderWheelType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public bool IsButtonVisible
        {
            get { return (bool)GetValue(IsButtonVisibleProperty); }
            set { SetValue(IsButtonVisibleProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
