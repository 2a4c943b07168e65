/*
 * Entry cell whose label turns maroon and gains a trailing asterisk while Valid is false, and
 * returns to the main dark text colour when Valid becomes true.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class ValidatableEntryCell : EntryCell
    {
        public static readonly BindableProperty ValidProperty = BindableProperty.Create(nameof(Valid), typeof(bool), typeof(ValidatableEntryCell), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) => (bindable as ValidatableEntryCell)?.UpdateColor((bool)newValue));

        public bool Valid
        {
            get { return (bool)GetValue (ValidProperty); }
            set { SetValue (ValidProperty, value); }
        }

        private readonly Color _originalLabelColor;

        public ValidatableEntryCell ()
        {
            this.LabelColor = Styles.MainDarkTextColor;
            this._originalLabelColor = Styles.MainDarkTextColor;
        }

        public void UpdateColor(bool value)
        {
            LabelColor = value ? this._originalLabelColor : Color.Maroon;
            // Dropping the last character undoes the asterisk added on the change to false; the
            // callback runs only on real changes and Valid starts true, so the two branches
            // alternate.
            Label = (!value ? Label + "*" : Label.Substring(0, Label.Length - 1));
        }
    }
}
