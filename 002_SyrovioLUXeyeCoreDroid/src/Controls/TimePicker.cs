/*
 * Hour, minute and second picker built from three NumberPickers inflated from a layout. Private
 * Current* properties keep their fields and the pickers in step and raise TimeChanged on each
 * write. Hour 24 stands for an unlimited time, which CurrentTime reports as TimeSpan.MaxValue and
 * which turns the minute and second pickers into a single ∞ entry. Seconds step by one at hour 0
 * and by ten otherwise, as picker indexes 0 to 5. MinValueInSeconds sets a floor for seconds only
 * at 0 hours and 0 minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Syrovio.LUXeye.Core.Droid.Controls
{
    public class TimePicker : FrameLayout
    {
        private const int MaxHour = 23;
        private const int MaxMinute = 59;
        private const int MaxSeconds = 59;
        private readonly NumberPicker _hourPicker;
        private readonly NumberPicker _minutePicker;
        private readonly NumberPicker _secondPicker;
        private int _currentHour;
        private int _currentMinute;
        private int _currentSeconds;
        private bool _withInfinity;

        public TimePicker(Context context) : this(context, null)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _currentSeconds = 0;

            ((LayoutInflater) context.GetSystemService(Context.LayoutInflaterService)).Inflate(
                Resource.Layout.TimePicker, this, true);

            _hourPicker = (NumberPicker) FindViewById((Resource.Id.hour));
            // Each handler writes the matching private property; the setters assign the picker
            // only when its value differs, so the two sides stay in step without feeding back.
            _hourPicker.ValueChanged += (sender, args) => { CurrentHour = args.NewVal; };
            // The hour picker starts with the extra ∞ entry at index 24 until WithInfinity is
            // assigned.
            ConfigurePicker(_hourPicker, MaxHour, true);

            _minutePicker = (NumberPicker) FindViewById((Resource.Id.minute));
            _minutePicker.ValueChanged += (sender, args) => { CurrentMinute = args.NewVal; };
            ConfigurePicker(_minutePicker, MaxMinute);

            _secondPicker = (NumberPicker) FindViewById((Resource.Id.seconds));
            _secondPicker.ValueChanged += (sender, args) =>
            {
                // When IsOneSecondIncrement is true the picker index is the second itself;
                // otherwise each index is 10 seconds, so index 3 means 30.
                CurrentSeconds = IsOneSecondIncrement ? args.NewVal : args.NewVal*10;
            };
            ConfigurePicker(_secondPicker, MaxSeconds);
        }

        private void SetMinSecondsToControl(int minValue)
        {
            // Raises the stored seconds to the floor first, so the picker value set at the end is
            // within range.
            if (CurrentSeconds < minValue)
            {
                CurrentSeconds = minValue;
            }
            // Raising the minimum narrows the range before the shorter label array is applied;
            // lowering it applies the longer array first. Either way the labels never fall short
            // of the range. For example, a floor of 5 gives labels 05 to 59 over range 5 to 59.
            if (minValue > _secondPicker.MinValue)
            {
                _secondPicker.MinValue = minValue;
                _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, minValue).ToArray());            
            }
            else
            {
                _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, minValue).ToArray());
                _secondPicker.MinValue = minValue;
            }

            _secondPicker.MaxValue = MaxSeconds;
            _secondPicker.Value = CurrentSeconds;
        }

        public bool IsInfinity
        {
            // Hour 24 is the sentinel for an unlimited time.
            get { return _currentHour == 24; }
        }

        public bool WithInfinity
        {
            get { return _withInfinity; }
            set
            {
                _withInfinity = value;
                ConfigurePicker(_hourPicker, MaxHour, WithInfinity);
            }
        }

        public TimeSpan CurrentTime
        {
            get
            {
                if (!IsInfinity)
                {
                    // Days are always zero here.
                    return new TimeSpan(0, CurrentHour, CurrentMinute, CurrentSeconds);
                }
                return TimeSpan.MaxValue;
            }
            set
            {
                // MaxValue sets only the hour, so stored minutes and seconds come back if the hour
                // leaves 24. Otherwise the hour is written first because it decides the seconds
                // step, and only the Hours, Minutes and Seconds components are used, so whole days
                // are dropped.
                if (value == TimeSpan.MaxValue)
                {
                    CurrentHour = 24;
                }
                else
                {
                    CurrentHour = value.Hours;
                    CurrentMinute = value.Minutes;
                    CurrentSeconds = value.Seconds;
                }
            }
        }

        private int CurrentHour
        {
            get { return _currentHour; }
            set
            {
                var prevValue = _currentHour;
                _currentHour = value;

                if (_hourPicker.Value != value) 
                    _hourPicker.Value = value;

                // True only when the hour enters or leaves 24.
                bool isChangedMaximumValue = (prevValue != _currentHour && IsInfinity) || 
                    (prevValue == 24 && !IsInfinity);
                if (isChangedMaximumValue && IsInfinity)
                {
                    // The second picker's minimum is dropped to 0 before it is reduced to the
                    // single ∞ entry at index 0.
                    SetInfinity(_minutePicker);
                    SetMinSecondsToControl(0);
                    SetInfinity(_secondPicker);
                }

                if (isChangedMaximumValue && !IsInfinity)
                {
                    // Restores the minute labels and the stored minute, then rebuilds the seconds
                    // for the new hour.
                    UnsetInfinity(_minutePicker, MaxMinute, CurrentMinute);
                    UpdateSecondRanges(_currentHour);
                }

                if (!isChangedMaximumValue)
                {
                    // Crossing between hour 0 and a nonzero hour switches seconds between
                    // one-second and ten-second steps.
                    if (prevValue == 0 && _currentHour > 0 || prevValue > 0 && _currentHour == 0)
                    {
                        UpdateSecondRanges(_currentHour);
                    }
                }

                if (!IsInfinity)
                {
                    if (_currentHour == 0 && _currentMinute == 0)
                    {
                        CheckMinValueSeconds();
                    }
                    else
                    {
                        UpdateSecondRanges(_currentHour);
                    }
                }

                // Raised on every assignment, even an unchanged hour. Nested setters such as
                // CurrentSeconds raise their own, so one change can raise several events.
                OnTimeChanged();
            }
        }

        private int CurrentMinute
        {
            get { return _currentMinute; }
            set
            {
                _currentMinute = value;
                if (_minutePicker.Value != value) _minutePicker.Value = value;

              
                // Same floor-or-step refresh as in the hour setter; under infinity the pickers
                // stay on ∞.
                if (!IsInfinity)
                {
                    if (_currentHour == 0 && _currentMinute == 0)
                    {
                        CheckMinValueSeconds();
                    }
                    else
                    {
                        UpdateSecondRanges(_currentHour);
                    }
                }

                OnTimeChanged();
            }
        }

        private void CheckMinValueSeconds()
        {
            if (IsInfinity)
            {
                SetMinSecondsToControl(0);
                return;
            }

            // The floor applies only at 0 hours 0 minutes. With MinValueInSeconds 0 at that time,
            // nothing changes.
            if (_currentHour == 0 && _currentMinute == 0 && MinValueInSeconds > 0)
            {
                SetMinSecondsToControl(MinValueInSeconds);
            }
            if (_currentHour > 0 || _currentMinute > 0)
            {
                SetMinSecondsToControl(0);
            }
        }

        private int CurrentSeconds
        {
            get { return _currentSeconds; }
            set
            {
                _currentSeconds = value;
                // For example, 37 seconds at hour 1 selects index 3, shown as 30, while the field
                // keeps 37.
                var val = IsOneSecondIncrement ? value : value/10;
                if (_secondPicker.Value != val) _secondPicker.Value = val;
                OnTimeChanged();
            }
        }

        private bool IsOneSecondIncrement
        {
            // False at hour 24, as for any nonzero hour.
            get { return CurrentHour == 0; }
        }

        public int MinValueInSeconds { get; set; }

        public event EventHandler TimeChanged;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void ConfigurePicker(NumberPicker picker, int max, bool addInfinity = false)
        {
            picker.MinValue = 0;
            // Range 0 to max, with index max+1 labelled ∞ when requested; for hours that is 0 to
            // 24.
            picker.MaxValue = max + (addInfinity ? 1 : 0);
            picker.SetFormatter(new TwoDigitFormatter());
            List<string> disp = CreateRange(max);
            if (addInfinity)
            {
                disp.Add("∞");
            }
            picker.SetDisplayedValues(disp.ToArray());
            ControlUtils.SetDividerColor(picker);
            ControlUtils.SetNumberPickerEditTextDisabed(picker);
        }

        /// <summary>
        /// Inclusive two-digit labels. For example, (59, 0, 10) gives 00, 10 and so on up to 50,
        /// six entries matching indexes 0 to 5.
        /// </summary>
        private static List<string> CreateRange(int max, int min = 0, int step = 1)
        {
            var list = new List<string>();
            for (int i = min; i <= max; i += step)
            {
                list.Add(string.Format("{0:D2}", i));
            }
            return list;
        }

        private void SetInfinity(NumberPicker picker)
        {
            // The value is moved to 0 before the maximum shrinks to 0, leaving one ∞ label for a
            // one-entry range.
            picker.Value = 0;
            picker.MaxValue = 0;
            picker.SetDisplayedValues(new[] {"∞"});     
        }

        private void UnsetInfinity(NumberPicker picker, int max, int value)
        {
            picker.SetDisplayedValues(CreateRange(max).ToArray());
            picker.MaxValue = max;
            picker.Value = value; 
        }

        private void UpdateSecondRanges(int hour)
        {
            if (hour == 0)
            {
                // At hour 0 the minimum is reset only when minutes are above 0, so a floor set for
                // 0:00 is kept.
                _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds).ToArray());
                if (_currentMinute > 0)
                {
                    _secondPicker.MinValue = 0;
                }
                _secondPicker.MaxValue = MaxSeconds;
                _secondPicker.Value = CurrentSeconds;
            }
            else
            {
                // Coming from 0 to 59, the range is narrowed before the six labels are set; coming
                // from a smaller range, the labels are set first.
                if (_secondPicker.MaxValue >= 5)
                {
                    _secondPicker.MaxValue = 5;
                    _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, 0, 10).ToArray());
                }
                else
                {
                    _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, 0, 10).ToArray());
                    _secondPicker.MaxValue = 5;
                }
                _secondPicker.MinValue = 0;

                // Rounds the stored seconds down to a multiple of ten; for example, 47 becomes
                // index 4 and 40 seconds.
                _secondPicker.Value = CurrentSeconds/10;
                CurrentSeconds = (CurrentSeconds/10)*10;
            }
        }

        protected virtual void OnTimeChanged()
        {
            if (TimeChanged != null) TimeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be handed to the Java NumberPicker as its
        /// formatter; for example, 7 formats as 07.
        /// </summary>
        public class TwoDigitFormatter : Object, NumberPicker.IFormatter
        {
            public string Format(int value)
            {
                return string.Format("{0:D2}", value);
            }
        }
    }
}
