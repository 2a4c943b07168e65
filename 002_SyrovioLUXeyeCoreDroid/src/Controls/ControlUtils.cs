/*
 * Extension methods that restyle an Android NumberPicker once it has been inflated. One uses Java
 * reflection to replace the picker's private selection-divider drawable with the shared divider
 * color. The other makes the picker's inner EditText children unfocusable, so values are chosen by
 * scrolling and cannot be typed.
 */
using System;
using Android.Graphics.Drawables;
using Android.Widget;
using Java.Lang.Reflect;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.LUXeye.Core.Droid.Controls
{
    public static class ControlUtils
    {
        public static void SetDividerColor(this NumberPicker picker)
        {
            try
            {
                var colorDrawable = new ColorDrawable(Styles.DividerColor.ToAndroid());
                // Reads the private field by name; if the field is absent or inaccessible, the
                // Java exception is caught and printed, and the picker keeps its default divider.
                var selectionDividerField = picker.Class.GetDeclaredField("mSelectionDivider");
                selectionDividerField.Accessible = true;
                selectionDividerField.Set(picker, colorDrawable);
            }
            catch (Java.Lang.Exception ex)
            {
                ex.PrintStackTrace();
            }
        }

        public static void SetNumberPickerEditTextDisabed(this NumberPicker picker)
        {
            for (var i = 0; i < picker.ChildCount; i++)
            {
                var child = picker.GetChildAt(i);
                // Compares the exact runtime type, so children of an EditText subclass are not
                // matched and stay focusable.
                if (child.GetType() == typeof(EditText))
                {
                    ((EditText)child).Focusable = false;
                }
            }
        }
    }
}
