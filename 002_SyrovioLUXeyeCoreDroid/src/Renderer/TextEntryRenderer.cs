using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(TextEntry), typeof(TextEntryRenderer))]

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class TextEntryRenderer : EntryRenderer
    {       

        /// <summary>
        /// Background captured when the control becomes available; the invalid state reuses it in
        /// tinted form.
        /// </summary>
        private Drawable _originalBackground;

        /// <summary>
        /// Aligns the text to the end of the field and applies the validity styling when a new
        /// element is attached.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {                                              
                _originalBackground = Control.Background;
                // Alignment is applied again on every property change so it persists after
                // updates.
                Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
            }
            if (e.NewElement != null)
            {
                UpdateIsValid();
            }            
        }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection and text are read before the base call, because the base may rewrite the
            // control's text and move the caret.
            var oldSelection = Control.SelectionEnd;
            Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
            var oldText = Control.Text;
            var newText = Element.Text;
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName 
                && Element.Text != null)
            {
                // Keeps the caret within the new text: old "12345" with the caret at 5 and new
                // "123" gives 3. Otherwise, shorter text moves the caret back by the length
                // difference: "123456" at 4 becoming "1234" gives 2.
                if (oldSelection > Element.Text.Length)
                {
                    oldSelection = Element.Text.Length;
                }
                else if (newText.Length < oldText.Length && oldSelection > 0)
                {
                    oldSelection -= (oldText.Length - newText.Length);
                }
                // Clamps a caret that the subtraction pushed below zero.
                if (oldSelection < 0)
                {
                    oldSelection = 0;
                }
                Control.SetSelection(oldSelection);
            }
            // Restyles the field whenever the element's IsValid value changes.
            if (e.PropertyName == TextEntry.IsValidProperty.PropertyName)
            {
                UpdateIsValid();
            }            
        }        

        private void UpdateIsValid()
        {
            var element = Element as TextEntry;
            if (element == null)
            {
                return;
            }
            if (element.IsValid)
            {
                // A valid entry gets a transparent background, which hides the field's default
                // underline.
                Control.Background = new ColorDrawable(Color.Transparent);
            }
            else
            {
                // Mutate gives this view its own drawable state, so the red filter does not tint
                // other views that share the drawable. SrcIn paints red through the drawable's own
                // shape.
                Control.Background = _originalBackground.Mutate();
                Control.Background.SetColorFilter(Color.Red, PorterDuff.Mode.SrcIn);

            }
        }
    }

}
