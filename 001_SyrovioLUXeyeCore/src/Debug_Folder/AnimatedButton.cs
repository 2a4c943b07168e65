/*
 * A tappable view that shows white, small, centered text inside a padded horizontal stack. On each
 * tap it shrinks slightly and springs back, then runs the optional callback.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Debug_Folder
{
    public class AnimatedButton : ContentView
    {
        private readonly StackLayout _layout;
        private readonly Label _textLabel;

        public AnimatedButton(string text, Action callback = null)
        {
            _layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = 5
            };

            _textLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            _layout.Children.Add(_textLabel);

            // The tap command awaits both 50 ms scale steps, to 95% and back to full size, so the
            // callback runs only after about 100 ms of animation. A null callback still plays the
            // animation.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async o =>
                {
                    await this.ScaleTo(0.95, 50, Easing.CubicOut);
                    await this.ScaleTo(1, 50, Easing.CubicIn);
                    callback?.Invoke();
                })
            });

            Content = _layout;
        }

        /// <summary>
        /// FontSize and TextColor forward to the inner label, so setting them after construction
        /// replaces the small size and white color chosen above.
        /// </summary>
        public virtual double FontSize
        {
            get { return _textLabel.FontSize; }
            set { _textLabel.FontSize = value; }
        }

        public virtual Color TextColor
        {
            get { return _textLabel.TextColor; }
            set { _textLabel.TextColor = value; }
        }
    }
}
