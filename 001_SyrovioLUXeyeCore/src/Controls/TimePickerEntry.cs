/*
 * Right-aligned entry that holds a time value, a minimum in seconds and an infinity flag as
 * bindable properties; nothing here converts between its text and Value.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class TimePickerEntry : Entry
    {
        /// <summary>
        /// Two-way, so changes made through the control flow back to the bound source; starts at
        /// zero.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(TimeSpan),
            typeof(TimePickerEntry), TimeSpan.Zero, BindingMode.TwoWay);

        /// <summary>
        /// Whole seconds, default 0, stored as given with no range check in this class.
        /// </summary>
        public static readonly BindableProperty MinValueInSecondsProperty = BindableProperty.Create("MinValueInSeconds", typeof(int),
            typeof(TimePickerEntry), 0, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true and is bound two-way like the other two properties.
        /// </summary>
        public static readonly BindableProperty WithInfinityProperty = BindableProperty.Create("WithInfinity", typeof(bool),
            typeof(TimePickerEntry), true, BindingMode.TwoWay);

        public TimePickerEntry()
        {
            HorizontalTextAlignment = TextAlignment.End;
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int MinValueInSeconds
        {
            get { return (int)GetValue(MinValueInSecondsProperty); }
            set { SetValue(MinValueInSecondsProperty, value); }
        }

        public bool WithInfinity
        {
            get { return (bool)GetValue(WithInfinityProperty); }
            set { SetValue(WithInfinityProperty, value); }
        }
    }
}
