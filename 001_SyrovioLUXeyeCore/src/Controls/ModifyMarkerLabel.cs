/*
 * Label that shows red text on a faint translucent red background while IsModified is true, and
 * otherwise restores the colours it had at construction.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class ModifyMarkerLabel : Label
    {
        /// <summary>
        /// Defaults to true, so a new label starts marked; the callback runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly BindableProperty IsModifiedProperty = BindableProperty.Create(nameof(IsModified), typeof(bool), typeof(ModifyMarkerLabel), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) => (bindable as ModifyMarkerLabel)?.SetAsModified((bool)newValue));

        public bool IsModified
        {
            get { return (bool)GetValue (IsModifiedProperty); }
            set { SetValue (IsModifiedProperty, value); }
        }

        private readonly Color _orginalBackgroundColor;
        private readonly Color _orginalColor;

        public ModifyMarkerLabel ()
        {
            this._orginalColor = TextColor;
            this._orginalBackgroundColor = BackgroundColor;
            // Applies the default state here, because the change callback does not fire for the
            // default value.
            SetAsModified(IsModified);
        }

        private void SetAsModified (bool isModified)
        {
            TextColor = (isModified ? Color.Red : this._orginalColor);
            BackgroundColor = (isModified ? Color.FromRgba(0.5,0,0,0.25): this._orginalBackgroundColor);
        }
    }
}
