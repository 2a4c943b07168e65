using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    /// <summary>
    /// Read-only entry showing a percentage; the platform renderer opens a picker limited to
    /// MinValue..MaxValue and writes the choice back to Percent.
    /// </summary>
    public class PercentPicker : Entry
    {
        /// <summary>
        /// Two-way by default, so a bound value receives the percentage picked by the user.
        /// </summary>
        public static readonly BindableProperty PercentProperty = BindableProperty.Create("Percent", typeof(int),
            typeof(PercentPicker), 0, BindingMode.TwoWay);

        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int),
            typeof(PercentPicker), 0, BindingMode.OneWay);

        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int),
            typeof(PercentPicker), 100, BindingMode.OneWay);

        public PercentPicker()
        {
            HorizontalTextAlignment = TextAlignment.End;
        }

        public int Percent
        {
            get { return (int)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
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
    }
}
