/*
 * ShowAsync builds the fragment, shows it and returns the task of a completion source made fresh
 * for that show. OnCreateDialog wraps the picker from CreateView in an alert dialog. _time starts
 * from the caller's value, follows the wheels through TimeChanged and drives the title. OK, Cancel
 * and a cancelled dialog each try to complete the task, and TrySetResult keeps only the first
 * outcome.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Droid.Controls
{
    /// <summary>
    /// Modal duration picker whose result comes back through a task: (true, time) on OK, and
    /// (false, TimeSpan.Zero) otherwise. TimeSpan.MaxValue stands for infinity.
    /// </summary>
    public class TimePickerDialogFragment : AppCompatDialogFragment
    {
        private TimeSpan _time;
        private readonly int _minValueInSeconds;
        private readonly bool _withInfinity;
        public TimePicker TimePicker { get; private set; }

        private TaskCompletionSource<Tuple<bool, TimeSpan>> _taskCompletionSource = new TaskCompletionSource<Tuple<bool, TimeSpan>>();

        /// <summary>
        /// A parameterless constructor is kept because Android recreates fragments with it. The
        /// time then starts at 0.
        /// </summary>
        public TimePickerDialogFragment()
        {
        }

        public TimePickerDialogFragment(TimeSpan time, int minValueInSeconds, bool withInfinity)
        {
            _time = time;
            _minValueInSeconds = minValueInSeconds;
            _withInfinity = withInfinity;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AlertDialog.Builder(Activity)
                .SetView(CreateView())
                .SetPositiveButton(AppResources.Ok, (sender, args) =>
                {
                    // This is set before Dismiss, so the (false, Zero) result that Dismiss sets is
                    // dropped. The caller gets true and the picker's time.
                    _taskCompletionSource.TrySetResult(new Tuple<bool, TimeSpan>(true, TimePicker.CurrentTime));
                    Dismiss();
                })
                .SetNegativeButton(AppResources.Cancel, (s, args) =>
                {
                    Dismiss();
                })
                .SetTitle(GetTitle())
                .Create();
        }

        public View CreateView()
        {
            // Infinity and the minimum shape the pickers' ranges, so both are set before the time.
            TimePicker = new TimePicker(Activity)
            {
                WithInfinity = _withInfinity,
                MinValueInSeconds = _minValueInSeconds
            };
            TimePicker.CurrentTime = _time;
            // The handler is hooked only after the start time is set. The handler calls
            // Dialog.SetTitle, and Dialog does not exist yet while OnCreateDialog is still
            // running.
            TimePicker.TimeChanged += TimePicker_TimeChanged;
            return TimePicker;
        }

        private void TimePicker_TimeChanged(object sender, EventArgs e)
        {
            _time = TimePicker.CurrentTime;
            // The dialog title mirrors the current selection as the wheels turn.
            Dialog.SetTitle(GetTitle());
        }

        private string GetTitle()
        {
            // hh, mm and ss are the hour, minute and second parts, two digits each, so 3723
            // seconds show as 01:02:03.
            return (_time == TimeSpan.MaxValue) ? "∞" : $"{_time:hh\\:mm\\:ss}";
        }

        public override void Dismiss()
        {
            // The handler is unhooked first, so the picker can no longer retitle the dialog once
            // it is gone.
            TimePicker.TimeChanged -= TimePicker_TimeChanged;
            base.Dismiss();
            // After OK the task is already set, and this call does nothing.
            _taskCompletionSource.TrySetResult(new Tuple<bool, TimeSpan>(false, TimeSpan.Zero));
        }

        /// <summary>
        /// Android calls this when the dialog is cancelled without a button, for example with the
        /// back key.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            TimePicker.TimeChanged -= TimePicker_TimeChanged;
            base.OnCancel(dialog);
            _taskCompletionSource.TrySetResult(new Tuple<bool, TimeSpan>(false, TimeSpan.Zero));
        }

        private Task<Tuple<bool, TimeSpan>> InternalShowAsync(FragmentManager fragmentManager)
        {
            // A new source for each show, so a second show of this fragment doesn't return the
            // first show's finished task.
            _taskCompletionSource = new TaskCompletionSource<Tuple<bool, TimeSpan>>();
            Show(fragmentManager, "dialog_time_picker");
            return _taskCompletionSource.Task;
        }

        /// <summary>
        /// The returned task ends when the user leaves the dialog; callers check Item1 before they
        /// use Item2.
        /// </summary>
        public static Task<Tuple<bool, TimeSpan>> ShowAsync(FragmentManager fragmentManager,
                        TimeSpan value, int minValueInSeconds, bool withInfinity)
        {
            var dialog = new TimePickerDialogFragment(value, minValueInSeconds, withInfinity);
            return dialog.InternalShowAsync(fragmentManager);
        }
    }
}
