// Stand-in for Mono.Android's Android.Widget: the widgets the app builds or looks up, holding
// their state (text, images, values) without drawing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum LayoutRules
    {
        CenterInParent = 13
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        protected RelativeLayout(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            readonly List<LayoutRules> _rules = new List<LayoutRules>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public IReadOnlyList<LayoutRules> Rules => _rules;

            public void AddRule(LayoutRules verb)
            {
                _rules.Add(verb);
            }
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Starts null here; on Android Text is never null, and an empty view gives an empty
        /// string.
        /// </summary>
        public string Text { get; set; }

        public GravityFlags Gravity { get; set; }

        public ComplexUnitType TextSizeUnit { get; private set; }

        /// <summary>
        /// Kept in the unit last set, so (Sp, 14) gives 14; Android's TextSize is always in pixels.
        /// </summary>
        public float TextSize { get; private set; }

        public Color CurrentTextColor { get; private set; }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSizeUnit = unit;
            TextSize = size;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }
    }

    public class EditText : TextView
    {
        int _selection;

        public EditText(Context context) : base(context)
        {
        }

        public int SelectionEnd => Math.Min(_selection, Text?.Length ?? 0);

        /// <summary>
        /// Counts newline-separated lines with no wrapping, so "a\nb" gives 2; Android counts
        /// laid-out lines and gives 0 before layout.
        /// </summary>
        public int LineCount => string.IsNullOrEmpty(Text) ? 1 : Text.Split('\n').Length;

        public int Ems { get; private set; }

        public int MinEms { get; private set; }

        public bool IsCursorVisible { get; private set; } = true;

        public void SetSelection(int index)
        {
            if (index < 0 || index > (Text?.Length ?? 0))
                throw new IndexOutOfRangeException("setSelection " + index + " out of range");
            _selection = index;
        }

        public void SetEms(int ems)
        {
            Ems = ems;
        }

        public void SetMinEms(int minEms)
        {
            MinEms = minEms;
        }

        public void SetCursorVisible(bool visible)
        {
            IsCursorVisible = visible;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        public ScaleType ImageScaleType { get; private set; }

        public void SetScaleType(ScaleType scaleType)
        {
            ImageScaleType = scaleType;
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType()
            {
            }

            public static ScaleType FitXy { get; } = new ScaleType();

            public static ScaleType FitCenter { get; } = new ScaleType();
        }
    }

    public class NumberPicker : LinearLayout
    {
        int _value;

        public NumberPicker(Context context) : base(context)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        /// <summary>
        /// Kept within MinValue..MaxValue; setting it raises no ValueChanged, only the user's
        /// scrolling does.
        /// </summary>
        public int Value
        {
            get { return Math.Max(MinValue, Math.Min(MaxValue, _value)); }
            set { _value = Math.Max(MinValue, Math.Min(MaxValue, value)); }
        }

        public string[] DisplayedValues { get; private set; }

        public IFormatter Formatter { get; private set; }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public void SetDisplayedValues(string[] displayedValues)
        {
            DisplayedValues = displayedValues;
        }

        public void SetFormatter(IFormatter formatter)
        {
            Formatter = formatter;
        }

        public interface IFormatter
        {
            string Format(int value);
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(int oldVal, int newVal)
            {
                OldVal = oldVal;
                NewVal = newVal;
            }

            public int OldVal { get; }

            public int NewVal { get; }
        }
    }
}
