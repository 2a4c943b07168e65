/*
 * Builds a help box from a horizontal header holding a 24x24 image and a title, with a description
 * label below. Two writers share the description label's visibility: the OpenDescriptionOnStart
 * change callback and a tap gesture on the header that flips it. The last writer wins. Setting
 * OpenDescriptionOnStart after the user has tapped overrides the user's choice. Taps never change
 * the property itself, so its getter can disagree with what is on screen.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls.Cells
{
    /// <summary>
    /// Help box: an image and a title; tapping it shows or hides the description below.
    /// OpenDescriptionOnStart shows the description from the start.
    /// </summary>
    public class InforamtionView : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(InforamtionView), null,
                propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable)._image.Source = (ImageSource)newValue);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(InforamtionView), string.Empty,
                propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable)._titleLabel.Text = (string)newValue);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(InforamtionView), string.Empty,
                propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable)._descriptionLabel.Text = (string)newValue);

        /// <summary>
        /// The callback runs only when the value actually changes. Setting false on a new view does
        /// nothing, and the label stays hidden as the constructor left it.
        /// </summary>
        public static readonly BindableProperty OpenDescriptionOnStartProperty =
            BindableProperty.Create(nameof(OpenDescriptionOnStart), typeof(bool), typeof(InforamtionView), false,
                propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable)._descriptionLabel.IsVisible = (bool)newValue);

        private readonly Image _image;
        private readonly Label _titleLabel;
        private readonly Label _descriptionLabel;

        public InforamtionView()
        {
            _image = new Image { HeightRequest = 24, WidthRequest = 24, VerticalOptions = LayoutOptions.Center };
            _titleLabel = new Label { TextColor = Styles.MainDarkTextColor, VerticalTextAlignment = TextAlignment.Center };
            // The label starts hidden to match the default false of OpenDescriptionOnStart,
            // because the callback never runs for the default.
            _descriptionLabel = new Label { TextColor = Styles.SecondaryDarkTextColor, FontSize = 12, IsVisible = false };

            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _image, _titleLabel } };
            var tapGesture = new TapGestureRecognizer();
            // The tap flips the label directly, whatever its current state, so a description
            // opened at start is closed by the first tap.
            tapGesture.Tapped += (sender, args) => _descriptionLabel.IsVisible = !_descriptionLabel.IsVisible;
            // Only the header carries the recognizer, so tapping the open description text does
            // not close it.
            header.GestureRecognizers.Add(tapGesture);

            Content = new StackLayout { Spacing = 5, Children = { header, _descriptionLabel } };
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool OpenDescriptionOnStart
        {
            get { return (bool)GetValue(OpenDescriptionOnStartProperty); }
            set { SetValue(OpenDescriptionOnStartProperty, value); }
        }
    }
}
