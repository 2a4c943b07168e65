/*
 * Builds a framed card for one step of a multi-step flow. The card has a colored title bar above a
 * content grid that holds a description, a slot for step-specific content and a skip button. Text,
 * the skip command and the skip button's visibility all come from bindings on the inherited
 * BindingContext. The State property then decides whether the card is shown and whether its
 * content slot is expanded.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public abstract class BaseStepView : Xamarin.Forms.Grid
    {
        /// <summary>
        /// Holds the subclass's view. It is the only part collapsed in the Closed state, so the
        /// title, description and skip button stay visible.
        /// </summary>
        private readonly ContentView _contentView;
        private readonly Button _skipButton;

        /// <summary>
        /// Writing this field directly leaves the visuals unchanged, because only the State setter
        /// applies the visibility rules.
        /// </summary>
        protected StepState _state;

        protected BaseStepView()
        {
            #region construct ui

            //global container
            var mainFrame = new Frame {Padding = 0, HasShadow = Xamarin.Forms.Device.RuntimePlatform != Device.iOS};

            //container that needs a background color

            var topContainer = new StackLayout
            {
                BackgroundColor = Styles.CellBackgroundColor,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            //top part of the container (with a fixed size)
            var topPart = new Grid
            {
                Padding = 0,
                BackgroundColor = Styles.CellTitleColor,
                HeightRequest = Styles.CellTitleHeight
            };

            //title of the view
            var titleLabelContainer = new ContentView {Padding = Styles.SelectableCellContentPadding};
            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Styles.MainDarkTextColor
            };

            //content grid
            var content = new Grid
            {
                Padding = Styles.SelectableCellContentPadding,
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                }
            };

            //description of the view
            var descriptionLabel = new Label {TextColor = Styles.SecondaryDarkTextColor};

            //content
            _contentView = new ContentView();

            //skip button
            _skipButton = new Button
            {
                Text = "Skip",
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false
            };

            #endregion

            #region construct bindings

            // These paths resolve against the BindingContext this view inherits, so the view model
            // has to expose Title, DescriptionMessage, SkipCommand and ShowSkipButton.
            titleLabel.SetBinding(Label.TextProperty, "Title");
            descriptionLabel.SetBinding(Label.TextProperty, "DescriptionMessage");
            _skipButton.SetBinding(Button.CommandProperty, "SkipCommand");
            _skipButton.SetBinding(IsVisibleProperty, "ShowSkipButton");

            #endregion

            #region construct visual tree

            titleLabelContainer.Content = titleLabel;
            topPart.Children.Add(titleLabelContainer, 0, 0);

            content.Children.Add(descriptionLabel, 0, 1);
            content.Children.Add(_contentView, 0, 2);
            content.Children.Add(_skipButton, 0, 3);

            topContainer.Children.Add(topPart);
            topContainer.Children.Add(content);

            mainFrame.Content = topContainer;

            Padding = 0;
            Children.Add(mainFrame);

            #endregion
        }


        public virtual StepState State
        {
            get { return _state; }
            set
            {
                // The value is stored before the switch, so an undefined value stays in the field
                // even though the switch then throws.
                _state = value;

                #region Updating visual tree

                switch (_state)
                {
                    case StepState.Closed:
                        IsVisible = true;
                        _contentView.IsVisible = false;
                        break;
                    case StepState.Opened:
                        IsVisible = true;
                        _contentView.IsVisible = true;
                        break;
                    // Hidden hides the whole card but leaves the content slot's own visibility as
                    // it was. Moving back to Opened or Closed sets it again.
                    case StepState.Hidden:
                        IsVisible = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                #endregion
            }
        }

        /// <summary>
        /// Subclasses put their step UI here. It goes into the collapsible slot, not into this
        /// Grid's own children.
        /// </summary>
        public View Content
        {
            get { return _contentView.Content; }
            set { _contentView.Content = value; }
        }
    }
}
