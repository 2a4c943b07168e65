/*
 * Shows a TimePickerEntry as read-only text of its TimeSpan value. Tapping it opens
 * TimePickerDialogFragment with the value, the minimum in seconds and the infinity option. On OK,
 * the chosen span is written to both the text and the element's Value. Changes to Value on the
 * element re-render the text, and TimeSpan.MaxValue appears as "∞".
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Droid.Controls;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TimePickerEntry), typeof(TimePickerEntryRenderer))]

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class TimePickerEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                return;
            // At least four ems wide with no cursor, and unfocusable so a tap opens the dialog
            // rather than a keyboard.
            Control.SetMinEms(4);
            Control.SetCursorVisible(false);
            Control.Focusable = false;
            // The handler is removed first so that repeated element changes leave a single
            // subscription.
            Control.Click -= ControlOnClick;
            Control.Click += ControlOnClick;
            Control.SetTextColor(Android.Graphics.Color.Black);
            if (e.NewElement != null)
            {
                Control.Text = GetString(((TimePickerEntry) Element).Value);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == TimePickerEntry.ValueProperty.PropertyName)
            {
                SetValue();
            }
        }

        private void SetValue()
        {
            Control.Text = GetString(((TimePickerEntry)Element).Value);
        }

        private async void ControlOnClick(object sender, EventArgs eventArgs)
        {
            var element = (TimePickerEntry)Element;
            // Requires the hosting Context to be a FormsAppCompatActivity, because the cast throws
            // otherwise.
            var result = await TimePickerDialogFragment.ShowAsync(((FormsAppCompatActivity)Context).SupportFragmentManager, 
                element.Value, element.MinValueInSeconds, element.WithInfinity);
            // Item1 false leaves the text and the element's value unchanged.
            if (result.Item1)
            {
                Control.Text = GetString(result.Item2);
                ((TimePickerEntry) Element).Value = result.Item2;
            }
        }

        private static string GetString(TimeSpan span)
        {
            // hh is the hours component, so days are not shown: 1 h 5 min 3 s gives "01:05:03".
            return (span == TimeSpan.MaxValue) ? "∞" : $"{span:hh\\:mm\\:ss}";
        }

        protected override void Dispose(bool disposing)
        {
            // The click handler is detached after base disposal, and only if the control still
            // exists.
            base.Dispose(disposing);
            if (Control != null)
            {
                Control.Click -= ControlOnClick;
            }
        }
    }
}
