/*
 * Registers an Android renderer for BindablePicker that keeps the default picker rendering but
 * aligns the native field's content to its end edge.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms.Platform.Android;
using Android.Support.V4.Content;
using Android.Content.Res;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BindablePicker), typeof(BindablePickerRenderer))]

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class BindablePickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);
            // Control stays null until the base has created the native view, so gravity is set
            // only once that view exists.
            if (Control != null)
            {
                Control.Gravity = GravityFlags.End;
            }

        }
    }
}
