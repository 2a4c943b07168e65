/*
 * Holds shared layout sizes and colors as static readonly fields that pages and cells read
 * directly. Each value is set once, when the class is first used, so changing one needs a rebuild
 * rather than a runtime update.
 */
using Xamarin.Forms;

/* Materials design link: https://www.google.com/design/spec/style/color.html#color-color-of-the-u-i */

namespace Syrovio.LUXeye.Core
{
    public static class Styles
    {
        public static readonly double CellTitleHeight = 50;
        /// <summary>
        /// Android gets 5 on all sides; other platforms get 10 on the left and 5 elsewhere.
        /// </summary>
        public static readonly Thickness CellContentPadding = Device.RuntimePlatform == "Android" ? new Thickness(5d) : new Thickness(10, 5, 5, 5);
        
        public static readonly Thickness SelectableCellContentPadding = new Thickness(5, 5, 15, 5);
        public static readonly Thickness HeaderCellContentPadding = new Thickness(5,5,5,5);
        /// Main colors
        public static readonly Color SyrovioColor = Color.FromRgb(233, 91, 13);
        /// <summary>
        /// This has the same RGB as SyrovioColor but is a separate value, so changing the brand
        /// orange means editing each orange field.
        /// </summary>
        public static readonly Color ButtonTextColor = Color.FromRgb(233, 91, 13);
        public static readonly Color ButtonTintColor = Color.FromRgb(233, 91, 13);
        /// Default font colors
        public static readonly Color MainDarkTextColor = Color.FromRgba(0, 0, 0, 0.87);
        public static readonly Color SecondaryDarkTextColor = Color.FromRgba(0, 0, 0, 0.54);
        public static readonly Color DisabledDarkTextColor = Color.FromRgba(0, 0, 0, 0.38);
        public static readonly Color SliderWheelTextShadow = Color.FromRgb(233, 91, 13);
        public static readonly Color SliderWheelText = Color.FromRgb(233, 91, 13);
        public static readonly Color MainLightTextColor = Color.FromRgba(1d, 1d, 1d, 1d);
        /// <summary>
        /// Because the alpha is a double, the double overload is picked, so 1 means full white
        /// here, not 1 out of 255.
        /// </summary>
        public static readonly Color SecondaryLightTextColor = Color.FromRgba(1, 1, 1, 0.7);
        public static readonly Color DisabledLightTextColor = Color.FromRgba(1, 1, 1, 0.5);
        public static readonly Color SelectableCheckMarkColor = Color.FromRgb(233, 91, 13);
        public static readonly Color TabBarTintColor = Color.FromRgb(233, 91, 13);
        /// Default divider colors
        public static readonly Color DividerDarkColor = Color.FromRgba(0, 0, 0, 0.12);
        public static readonly Color DividerLightColor = Color.FromRgba(1, 1, 1, 0.12);
        public static readonly Color DividerColor = Color.FromRgba(0, 0, 0, 0.87);

        public static readonly Color ActivityIndicatorColor = Color.FromRgba(0, 0, 0, 0.87);
        public static readonly Color MainMenuBackGround = Color.White;

        public static readonly Color CellTitleColor = Color.FromRgb(208, 208, 208);

        public static readonly GridLength ConnectionStatusIndicatorHeight = new GridLength(3);

        public static readonly Color CellBackgroundColor = Color.FromRgb(224, 224, 224);
    }
}
