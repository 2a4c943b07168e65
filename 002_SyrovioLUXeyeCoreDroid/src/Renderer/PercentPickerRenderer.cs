/*
 * Shows a PercentPicker element as read-only entry text. Tapping it opens
 * PercentPickerDialogFragment with the element's percent and range. On OK, the chosen value is
 * written to both the text and the element's Percent. Changes to Percent on the element re-render
 * the text in a fixed-width format.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Support.V4.App;
using Android.Widget;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Droid.Controls;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PercentPicker), typeof(PercentPickerRenderer))]

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class PercentPickerRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                return;
            // Four ems wide with no cursor, and unfocusable so no keyboard opens; the value
            // changes only through the tap handler.
            Control.SetEms(4);
            Control.SetCursorVisible(false);
            Control.SetTextColor(Android.Graphics.Color.Black);
            Control.Focusable = false;
            // Removed before subscribing, so one renderer given several elements keeps a single
            // handler.
            Control.Click -= ControlOnClick;
            Control.Click += ControlOnClick;
            if (e.NewElement != null)
            {
                Control.Text = GetString(((PercentPicker)Element).Percent);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == PercentPicker.PercentProperty.PropertyName)
            {
                // Reads the value from the sender, which is the element that raised the change.
                var percent = ((PercentPicker)sender).Percent;
                Control.Text = GetString(percent);
            }
        }

        private async void ControlOnClick(object sender, EventArgs eventArgs)
        {
            var element = (PercentPicker)Element;
            // Requires the hosting Context to be a FormsAppCompatActivity, because the cast throws
            // otherwise.
            var result = await PercentPickerDialogFragment.ShowAsync(((FormsAppCompatActivity) Context).SupportFragmentManager,
                element.Percent, element.MinValue, element.MaxValue);
            // Cancel or dismiss gives Item1 false and leaves both the text and the element
            // unchanged.
            if (result.Item1)
            {
                Control.Text = GetString(result.Item2);
                ((PercentPicker)Element).Percent = result.Item2;
            }
        }
        /// <summary>
        /// Right-aligns the number in three characters: 5 gives "  5 %" and 100 gives "100 %".
        /// </summary>
        private static string GetString(int percent)
        {
            return $"{percent,3} %";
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
