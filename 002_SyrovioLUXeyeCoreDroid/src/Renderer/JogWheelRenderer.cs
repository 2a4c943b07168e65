/*
 * Renders SliderWheelView with a native SliderWheel control. The control is built once, when an
 * element is first attached, and starts with the element's values. Native value changes are
 * written to LightIntensity, and button clicks run the element's Command. Element property changes
 * are pushed to the control only when they differ, which stops updates from bouncing between the
 * two sides. Event handlers are detached when the renderer is disposed.
 */
using System;
using System.ComponentModel;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using JogWheel = Syrovio.LUXeye.Core.Droid.Controls.SliderWheel;

using CustomRenderer = Xamarin.Forms.Platform.Android.ViewRenderer<Syrovio.LUXeye.Core.Controls.SliderWheel.SliderWheelView, Syrovio.LUXeye.Core.Droid.Controls.SliderWheel>;

[assembly: ExportRenderer(typeof(SliderWheelView), typeof(JogWheelRenderer))]

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class JogWheelRenderer : CustomRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SliderWheelView> e)
        {
            base.OnElementChanged(e);
            // Builds the control only on first attach; element swaps and detaches return without
            // rebuilding it.
            if (e.OldElement != null || null == Element)
            {
                return;
            }
            if (null == Control)
            {
                CreateNewControl();
            }
        }        

        private void CreateNewControl()
        {
            DisposeControl();
            // IsChecked is derived from the intensity: 0 gives unchecked, and any positive value
            // such as 25 gives checked.
            var nativeControl = new JogWheel(Context, Element.Type)
            {
                // create default layout parameters
                LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent),
                Text = Element.Text,
                MinValue = Element.MinValue,
                MaxValue = Element.MaxValue,
                Value = Element.LightIntensity,
                IsChecked = (Element.LightIntensity > 0),
                IsButtonVisible = Element.IsButtonVisible
            };
            // These subscriptions are removed again in DisposeControl.
            nativeControl.OnValueChanged += jogWheel_OnValueChanged;
            nativeControl.OnButtonClicked += jogWheel_OnButtonClicked;

            SetNativeControl(nativeControl);
        }

        private void jogWheel_OnValueChanged(object sender, EventArgs e)
        {
            if (null == Element)
            {
                return;
            }
            // The resulting property change comes back through OnElementPropertyChanged, where the
            // equality check stops it being written to the control again.
            Element.LightIntensity = Control.Value;
        }

        private void jogWheel_OnButtonClicked(object sender, EventArgs e)
        {
            // Runs the command with a null parameter, and does nothing when there is no element or
            // no command.
            Element?.Command?.Execute(null);
        }

        protected override void OnSizeChanged(int width, int height, int oldWidth, int oldHeight)
        {
            // Tells the control about the new size before the base class handles the change.
            Control?.ChangeSize(width, height, oldWidth, oldHeight);
            base.OnSizeChanged(width, height, oldWidth, oldHeight);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == SliderWheelView.LightIntensityProperty.PropertyName)
            {
                // Skips the write when the value already matches, such as when the change came
                // from the control itself.
                if (Control.Value != Element.LightIntensity)
                {
                    Control.Value = Element.LightIntensity;
                }
            }
            else if (e.PropertyName == SliderWheelView.TypeProperty.PropertyName)
            {
                if (Element.Type != Control.ControlType)
                {
                    Control.ControlType = Element.Type;
                }
            }
            else if (e.PropertyName == SliderWheelView.IsCheckedProperty.PropertyName)
            {
                if (Element.IsChecked != Control.IsChecked)
                {
                    Control.IsChecked = Element.IsChecked;
                }
            }
            else if (e.PropertyName == SliderWheelView.TextProperty.PropertyName)
            {
                if (Element.Text != Control.Text)
                {
                    Control.Text = Element.Text;
                }
            }
            else if (e.PropertyName == SliderWheelView.IsButtonVisibleProperty.PropertyName)
            {
                if (Element.IsButtonVisible != Control.IsButtonVisible)
                {
                    Control.IsButtonVisible = Element.IsButtonVisible;
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            DisposeControl();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only unsubscribes the two handlers; the control itself is not disposed here.
        /// </summary>
        private void DisposeControl()
        {
            if (Control != null)
            {
                Control.OnButtonClicked -= jogWheel_OnButtonClicked;
                Control.OnValueChanged -= jogWheel_OnValueChanged;
            }
        }
    }
}
