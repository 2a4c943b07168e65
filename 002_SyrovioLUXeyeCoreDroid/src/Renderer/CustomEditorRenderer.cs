/*
 * Android renderer for ExpandableEditor that right-aligns its text and hides the background while
 * the editor is disabled. It also keeps the caret steady when the bound Text changes.
 * OnElementChanged stores the native background so UpdateIsEnabled can restore it later.
 * OnElementPropertyChanged records the caret and both text values before the base pushes the new
 * Text into the native control, then sets the caret again afterward.
 */
using System.ComponentModel;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExpandableEditor), typeof(CustomEditorRenderer))]
namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class CustomEditorRenderer : EditorRenderer
    {
        private Drawable _originalBackground;

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            
            if (Control != null)
            {
                // Saved before any change, so re-enabling can restore the platform's original
                // background.
                _originalBackground = Control.Background;
                Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
                Control.Gravity = GravityFlags.Right;
            }

            if (e.NewElement != null)
            {
                UpdateIsEnabled();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Captured before base.OnElementPropertyChanged, because the base may rewrite the
            // native text and move the selection.
            int prevIndex = Control.SelectionEnd;
            string prevText = Control.Text;
            string prevElText = Element.Text;

            base.OnElementPropertyChanged(sender, e);

            // didn't type anything before - return after updating
            if (prevElText == null)
            {
                return;
            }

            int newLinesCount = Control.LineCount;

            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                // If the element text is now shorter than the old caret position, the caret moves
                // to its end. Otherwise, when the native view held more characters than the
                // element, the caret steps back by the difference: caret 10, native length 12 and
                // element length 9 give 10 - 3 = 7.
                if (prevIndex > Element.Text.Length)
                {
                    prevIndex = Element.Text.Length;
                }
                else if (prevElText.Length < prevText.Length && prevIndex > 0)
                {
                    prevIndex = System.Math.Max(0, prevIndex - (prevText.Length - prevElText.Length));
                }

                Control.SetSelection(prevIndex);
            }

            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                UpdateIsEnabled();
        }

        /// <summary>
        /// A disabled editor gets a transparent background, and an enabled one gets back the
        /// drawable stored in OnElementChanged.
        /// </summary>
        private void UpdateIsEnabled()
        {
            var el = Element;
            if (el == null)
            {
                return;
            }

            if (!el.IsEnabled)
            {
                Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
            }
            else
            {
                Control.Background = _originalBackground;
            }
        }
    }
}
