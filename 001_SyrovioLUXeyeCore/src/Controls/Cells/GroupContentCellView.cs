/*
 * Builds a parameter row as a two-column grid. The left column is star width and stacks the name
 * and description labels. The right column is auto width and holds whatever view is assigned as
 * ParameterView. Each bindable property's change callback pushes the new value straight into its
 * child control, so no separate refresh step is needed. The getters return the stored property
 * values, not the label texts.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls.Cells
{
    /// <summary>
    /// A named parameter: name and description on the left, the editing view (ParameterView) on
    /// the right.
    /// </summary>
    public class GroupContentCellView : ContentView
    {
        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(GroupContentCellView), string.Empty,
                propertyChanged: (bindable, value, newValue) => ((GroupContentCellView)bindable)._nameLabel.Text = (string)newValue);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(GroupContentCellView), string.Empty,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var control = (GroupContentCellView)bindable;
                    control._descriptionLabel.Text = (string)newValue;
                    // A null or empty description hides its label, so the name stands alone
                    // without a blank line under it.
                    control._descriptionLabel.IsVisible = !string.IsNullOrEmpty((string)newValue);
                });

        /// <summary>
        /// With the default null the right column holds only an empty container, and its auto width
        /// shrinks to fit.
        /// </summary>
        public static readonly BindableProperty ParameterViewProperty =
            BindableProperty.Create(nameof(ParameterView), typeof(View), typeof(GroupContentCellView), null,
                propertyChanged: (bindable, value, newValue) => ((GroupContentCellView)bindable)._parameterContainer.Content = (View)newValue);

        private readonly Label _nameLabel;
        private readonly Label _descriptionLabel;
        private readonly ContentView _parameterContainer;

        public GroupContentCellView()
        {
            Padding = Styles.CellContentPadding;
            _nameLabel = new Label { TextColor = Styles.MainDarkTextColor };
            _descriptionLabel = new Label { TextColor = Styles.SecondaryDarkTextColor, FontSize = 12, IsVisible = false };
            _parameterContainer = new ContentView { VerticalOptions = LayoutOptions.Center };

            // The star column takes whatever width the auto column leaves, so the parameter view
            // keeps its measured size and the texts get the rest.
            var grid = new Grid
            {
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // Spacing 0 keeps the description tight under the name. The stack goes in column 0,
            // row 0, and the parameter container sits beside it in column 1.
            grid.Children.Add(new StackLayout { Spacing = 0, Children = { _nameLabel, _descriptionLabel } }, 0, 0);
            grid.Children.Add(_parameterContainer, 1, 0);
            Content = grid;
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public View ParameterView
        {
            get { return (View)GetValue(ParameterViewProperty); }
            set { SetValue(ParameterViewProperty, value); }
        }
    }
}
