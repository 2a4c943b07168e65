/*
 * Right-aligned entry in the main dark text colour that remeasures itself whenever its text
 * changes and carries an IsValid flag for bindings.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class TextEntry : Entry
    {
        /// <summary>
        /// Defaults to true and is one-way; nothing in this class reacts to its value.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create("IsValid", typeof(bool),
            typeof(TextEntry), true, BindingMode.OneWay);

        public TextEntry ()
        {
            TextColor = Styles.MainDarkTextColor;
            HorizontalTextAlignment = TextAlignment.End;
            TextChanged += this.OnTextChanged_Grow;
        }

        void OnTextChanged_Grow (object sender, TextChangedEventArgs e)
        {
            InvalidateMeasure ();
        }

        public bool IsValid
        {
            get { return (bool)GetValue (IsValidProperty); }
            set { SetValue (IsValidProperty, value); }
        }
    }
}
