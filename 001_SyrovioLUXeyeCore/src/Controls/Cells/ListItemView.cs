/*
 * Lays out one row as a 4-column, 3-row grid. Row 0 holds the icon, the text stack, the parameter
 * view and a shared mark column. Row 1 spans all columns with the extended content, and row 2
 * spans them with the separator. Four properties all route to UpdateMarks: HasArrow, IsSelectable,
 * IsSelected and IsSelectingAllowed. UpdateMarks recomputes both marks from the current values, so
 * the order they are set in does not matter. ClickItemCommand routes to UpdateTapGesture. Icon
 * taps go to ToggleSelection, which changes the ListItemViewModel in BindingContext and never sets
 * IsSelected itself.
 */
using System.Windows.Input;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls.Cells
{
    /// <summary>
    /// One row of a list or a settings page: icon, title and description, a parameter view on the
    /// right, an arrow or a check mark, content shown below the row and a separator line.
    /// A tap runs ClickItemCommand; inside a list the list handles taps instead. A tap on the icon
    /// selects or deselects a selectable row.
    /// </summary>
    public class ListItemView : Grid
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ListItemView), string.Empty,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable)._titleLabel.Text = (string)newValue);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(ListItemView), string.Empty,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var control = (ListItemView)bindable;
                    control._descriptionLabel.Text = (string)newValue;
                    // An empty description collapses its row so a title-only item stays compact.
                    control._descriptionLabel.IsVisible = !string.IsNullOrEmpty((string)newValue);
                });

        /// <summary>
        /// A null image hides the icon, so its auto column has nothing visible to measure.
        /// </summary>
        public static readonly BindableProperty IconImageProperty =
            BindableProperty.Create(nameof(IconImage), typeof(ImageSource), typeof(ListItemView), null,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var control = (ListItemView)bindable;
                    control._iconImage.Source = (ImageSource)newValue;
                    control._iconImage.IsVisible = newValue != null;
                });

        /// <summary>
        /// Every change of the command re-runs UpdateTapGesture, which attaches or detaches the
        /// row-wide recognizer.
        /// </summary>
        public static readonly BindableProperty ClickItemCommandProperty =
            BindableProperty.Create(nameof(ClickItemCommand), typeof(ICommand), typeof(ListItemView), null,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable).UpdateTapGesture());

        public static readonly BindableProperty HasArrowProperty =
            BindableProperty.Create(nameof(HasArrow), typeof(bool), typeof(ListItemView), false,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable).UpdateMarks());

        /// <summary>
        /// The default is true and the BoxView starts visible, so the separator shows until this is
        /// set to false.
        /// </summary>
        public static readonly BindableProperty HasSeparatorProperty =
            BindableProperty.Create(nameof(HasSeparator), typeof(bool), typeof(ListItemView), true,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable)._separatorLine.IsVisible = (bool)newValue);

        /// <summary>
        /// IsSelectable and IsSelectingAllowed both default to true. With the defaults, IsSelected
        /// alone decides whether the check mark shows.
        /// </summary>
        public static readonly BindableProperty IsSelectableProperty =
            BindableProperty.Create(nameof(IsSelectable), typeof(bool), typeof(ListItemView), true,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable).UpdateMarks());

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ListItemView), false,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable).UpdateMarks());

        public static readonly BindableProperty IsSelectingAllowedProperty =
            BindableProperty.Create(nameof(IsSelectingAllowed), typeof(bool), typeof(ListItemView), true,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable).UpdateMarks());

        public static readonly BindableProperty ParameterViewProperty =
            BindableProperty.Create(nameof(ParameterView), typeof(View), typeof(ListItemView), null,
                propertyChanged: (bindable, value, newValue) => ((ListItemView)bindable)._parameterContainer.Content = (View)newValue);

        /// <summary>
        /// A null content hides the container, so the auto-height row 1 collapses and the separator
        /// sits right under the main row.
        /// </summary>
        public static readonly BindableProperty ExtendedContentProperty =
            BindableProperty.Create(nameof(ExtendedContent), typeof(View), typeof(ListItemView), null,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var control = (ListItemView)bindable;
                    control._extendedContainer.Content = (View)newValue;
                    control._extendedContainer.IsVisible = newValue != null;
                });

        private readonly Image _iconImage;
        private readonly Label _titleLabel;
        private readonly Label _descriptionLabel;
        private readonly ContentView _parameterContainer;
        private readonly Label _arrowLabel;
        private readonly Label _checkMarkLabel;
        private readonly ContentView _extendedContainer;
        private readonly BoxView _separatorLine;
        /// <summary>
        /// A single recognizer instance is kept so that UpdateTapGesture can find and remove the
        /// same object it added.
        /// </summary>
        private readonly TapGestureRecognizer _tapGesture;

        public ListItemView()
        {
            RowSpacing = 0;
            ColumnSpacing = 5;
            Padding = Styles.CellContentPadding;
            // The three auto rows are the main row, the extended content and the separator.
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The four columns are icon, texts (star, taking the remaining width), parameter view,
            // and arrow or check mark.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            _iconImage = new Image { HeightRequest = 32, WidthRequest = 32, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _titleLabel = new Label { TextColor = Styles.MainDarkTextColor, VerticalTextAlignment = TextAlignment.Center };
            _descriptionLabel = new Label { TextColor = Styles.SecondaryDarkTextColor, FontSize = 12, IsVisible = false };
            var texts = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, Children = { _titleLabel, _descriptionLabel } };
            _parameterContainer = new ContentView { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
            // The arrow and the check mark are text glyphs in labels, so their size comes from
            // FontSize and their colour from TextColor.
            _arrowLabel = new Label { Text = "\u203A", FontSize = 24, TextColor = Styles.SecondaryDarkTextColor, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _checkMarkLabel = new Label { Text = "\u2713", FontSize = 20, TextColor = Styles.SelectableCheckMarkColor, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _extendedContainer = new ContentView { IsVisible = false };
            _separatorLine = new BoxView { BackgroundColor = Color.FromRgb(240, 240, 240), HeightRequest = 1.0 };
            _tapGesture = new TapGestureRecognizer();
            // The icon has its own always-attached recognizer, separate from _tapGesture, and it
            // does not depend on ClickItemCommand.
            _iconImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ToggleSelection) });

            Children.Add(_iconImage, 0, 0);
            Children.Add(texts, 1, 0);
            Children.Add(_parameterContainer, 2, 0);
            // The arrow and the check mark share the last column; at most one of them shows.
            Children.Add(_arrowLabel, 3, 0);
            Children.Add(_checkMarkLabel, 3, 0);
            // These are spanning overloads: columns 0 to 4 (exclusive) with rows 1 to 2 for the
            // extended content, and rows 2 to 3 for the separator.
            Children.Add(_extendedContainer, 0, 4, 1, 2);
            Children.Add(_separatorLine, 0, 4, 2, 3);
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

        public ImageSource IconImage
        {
            get { return (ImageSource)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }

        public ICommand ClickItemCommand
        {
            get { return (ICommand)GetValue(ClickItemCommandProperty); }
            set { SetValue(ClickItemCommandProperty, value); }
        }

        public bool HasArrow
        {
            get { return (bool)GetValue(HasArrowProperty); }
            set { SetValue(HasArrowProperty, value); }
        }

        public bool HasSeparator
        {
            get { return (bool)GetValue(HasSeparatorProperty); }
            set { SetValue(HasSeparatorProperty, value); }
        }

        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsSelectingAllowed
        {
            get { return (bool)GetValue(IsSelectingAllowedProperty); }
            set { SetValue(IsSelectingAllowedProperty, value); }
        }

        public View ParameterView
        {
            get { return (View)GetValue(ParameterViewProperty); }
            set { SetValue(ParameterViewProperty, value); }
        }

        public View ExtendedContent
        {
            get { return (View)GetValue(ExtendedContentProperty); }
            set { SetValue(ExtendedContentProperty, value); }
        }

        /// <summary>
        /// A selected item shows the check mark in place of the arrow.
        /// </summary>
        private void UpdateMarks()
        {
            // With all three flags true and HasArrow true, the check shows and the arrow hides.
            // Setting IsSelectingAllowed false hides the check, and the arrow comes back.
            _checkMarkLabel.IsVisible = IsSelectable && IsSelectingAllowed && IsSelected;
            _arrowLabel.IsVisible = HasArrow && !_checkMarkLabel.IsVisible;
        }

        /// <summary>
        /// A tap on the icon of a selectable row ticks or unticks its item, and the item's select
        /// action follows the new state. Items without a select action are not selected.
        /// </summary>
        private void ToggleSelection()
        {
            var item = BindingContext as ListItemViewModel;
            // The guard returns before any state change when there is no view model, no select
            // action, or selection is switched off.
            if (item?.SelectItemAction == null || !IsSelectable || !IsSelectingAllowed)
            {
                return;
            }

            // The flip happens on the view model, not on this view. The check mark here changes
            // only if IsSelected is bound to that item.
            item.SetSelected(!item.IsSelected);
            item.SelectItemAction(item);
        }

        /// <summary>
        /// The tap recognizer is attached only while a command is set, so rows of a list without
        /// one still let the list see the tap.
        /// </summary>
        private void UpdateTapGesture()
        {
            // The command is assigned before the add or remove, so a recognizer that is re-added
            // later always carries the current command.
            _tapGesture.Command = ClickItemCommand;
            // The Contains check stops a change from one non-null command to another from adding
            // the recognizer twice.
            if (ClickItemCommand != null && !GestureRecognizers.Contains(_tapGesture))
            {
                GestureRecognizers.Add(_tapGesture);
            }
            else if (ClickItemCommand == null)
            {
                // Removing a recognizer that was never added just returns false, so clearing an
                // unset command is harmless.
                GestureRecognizers.Remove(_tapGesture);
            }
        }
    }
}
