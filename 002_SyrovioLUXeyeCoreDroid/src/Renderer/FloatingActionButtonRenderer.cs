/*
 * Renders the shared FloatingActionButton control as a native design-library floating action
 * button with a fixed add icon. Native taps are forwarded to the element's Command. The native
 * view is created only on an element change that carries a new element, and the click handler is
 * detached on dispose.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Support.V4.Content;
using Android.Widget;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(FloatingActionButton), typeof(FloatingActionButtonRenderer))]

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class FloatingActionButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<FloatingActionButton, Android.Support.Design.Widget.FloatingActionButton>
    {
        protected override Android.Support.Design.Widget.FloatingActionButton CreateNativeControl()
        {
            var button = new Android.Support.Design.Widget.FloatingActionButton(Context);
            button.SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.ic_add_white));
            button.Click += button_Click;

            return button;
        }
        void button_Click(object sender, EventArgs e)
        {
            // Runs the command with a null parameter and never consults CanExecute. Nothing
            // happens when the element or its Command is null.
            Element?.Command?.Execute(null);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButton> e)
        {
            base.OnElementChanged(e);

            // Skips creation when the element is being removed or a native button already exists,
            // so a reused renderer never builds a second button.
            if (e.NewElement == null) return;
            if (Control != null) return;

            SetNativeControl(CreateNativeControl());
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                // Detached before the base dispose, so the native button no longer calls back into
                // this renderer.
                Control.Click -= button_Click;
            }

            base.Dispose(disposing);
        }
    }
}
