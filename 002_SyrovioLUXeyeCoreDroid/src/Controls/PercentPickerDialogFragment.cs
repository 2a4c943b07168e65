/*
 * Shows a modal percent picker and returns the user's choice as a task. ShowAsync builds the
 * fragment and InternalShowAsync creates a fresh completion source before showing it.
 * OnCreateDialog wraps CreateView's picker in an AlertDialog whose title follows the selected
 * value. OK completes the task with (true, value), while Dismiss and OnCancel complete it with
 * (false, 0). Because every path uses TrySetResult, only the first completion counts, so OK's
 * result survives the Dismiss call it makes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Droid.Controls
{
    public class PercentPickerDialogFragment : AppCompatDialogFragment
    {
        /// <summary>
        /// Value shown in the title; seeded from the constructor and updated on every picker
        /// change.
        /// </summary>
        private int _percent;
        private readonly int _minValue;
        private readonly int _maxValue;
        public NumberPicker PercentPicker { get; private set; }

        /// <summary>
        /// Replaced on each InternalShowAsync call; the initializer keeps it non-null if the
        /// fragment is shown another way.
        /// </summary>
        private TaskCompletionSource<Tuple<bool, int>> _taskCompletionSource = new TaskCompletionSource<Tuple<bool, int>>();

        public PercentPickerDialogFragment()
        {
            _minValue = 0;
            _maxValue = 100;
        }
        /// <summary>
        /// With the defaults, the range is 0 to 100 inclusive.
        /// </summary>
        public PercentPickerDialogFragment(int percent, int minValue = 0, int maxValue = 100)
        {
            _percent = percent;
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AlertDialog.Builder(Activity)
                .SetView(CreateView())
                .SetPositiveButton(AppResources.Ok, (sender, args) =>
                {
                    // Sets the result before calling Dismiss, so the (false, 0) that Dismiss then
                    // tries to set is ignored.
                    _taskCompletionSource.TrySetResult(new Tuple<bool, int>(true, PercentPicker.Value));
                    Dismiss();
                })
                .SetNegativeButton(AppResources.Cancel, (s, args) =>
                {
                    // Cancel produces (false, 0) through the overridden Dismiss.
                    Dismiss();
                })
                .SetTitle(GetTitle())
                .Create();
        }

        public View CreateView()
        {
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.PercentPickerDialog, null);
            PercentPicker = (NumberPicker)view.FindViewById(Resource.Id.percentPicker);
            PercentPicker.SetDividerColor();
            PercentPicker.SetNumberPickerEditTextDisabed();
            PercentPicker.MinValue = _minValue;
            PercentPicker.MaxValue = _maxValue;
            var strValues = new List<string>();
            // Labels line up with values by offset: min 10 and max 12 give "10 %", "11 %", "12 %".
            // The array must cover every value from MinValue to MaxValue.
            for (var i = _minValue; i <= _maxValue; i++)
            {
                strValues.Add($"{i} %");
            }
            PercentPicker.SetDisplayedValues(strValues.ToArray());
            // Only a start value above the maximum is replaced, here by the picker's current,
            // already clamped value. For example, 150 with a maximum of 100 falls back to that
            // value.
            if (_percent > PercentPicker.MaxValue)
                _percent = PercentPicker.Value;
            PercentPicker.Value = _percent;
            PercentPicker.ValueChanged += PercentPicker_ValueChanged;
            return view;
        }

        /// <summary>
        /// Keeps the dialog title in step with the wheel while the user scrolls.
        /// </summary>
        private void PercentPicker_ValueChanged(object sender, EventArgs e)
        {
            _percent = PercentPicker.Value;
            Dialog.SetTitle(GetTitle());
        }

        private string GetTitle()
        {
            return $"{_percent} %";
        }

        /// <summary>
        /// Detaches the handler before the dialog goes away. The result is set after the base call,
        /// so awaiting code sees a cancel only if OK has not already completed the task.
        /// </summary>
        public override void Dismiss()
        {
            PercentPicker.ValueChanged -= PercentPicker_ValueChanged;
            base.Dismiss();
            _taskCompletionSource.TrySetResult(new Tuple<bool, int>(false, 0));
        }
        public override void OnCancel(IDialogInterface dialog)
        {
            PercentPicker.ValueChanged -= PercentPicker_ValueChanged;
            base.OnCancel(dialog);
            _taskCompletionSource.TrySetResult(new Tuple<bool, int>(false, 0));
        }

        /// <summary>
        /// A new source for each showing, so a task completed earlier cannot be returned again.
        /// </summary>
        private Task<Tuple<bool, int>> InternalShowAsync(FragmentManager fragmentManager)
        {
            _taskCompletionSource = new TaskCompletionSource<Tuple<bool, int>>();
            Show(fragmentManager, "dialog_percent_picker");
            return _taskCompletionSource.Task;
        }

        /// <summary>
        /// Item1 is true only when OK was pressed, and then Item2 holds the chosen percent.
        /// </summary>
        public static Task<Tuple<bool, int>> ShowAsync(FragmentManager fragmentManager,
                        int initialPercent, int minValue = 0, int maxValue = 100)
        {
            var dialog = new PercentPickerDialogFragment(initialPercent, minValue, maxValue);
            return dialog.InternalShowAsync(fragmentManager);
        }
    }
}
