/*
 * A grid row that shows a button titled by Title, an optional description label and a thin light
 * grey separator line beneath. Each bindable property's change callback copies the new value onto
 * a child created by InitializeComponent, so those children must exist before any property is set.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls.Cells
{
    public partial class ButtonListItemView : Grid
    {
        public static readonly BindableProperty TitleProperty =
               BindableProperty.Create(nameof(Title), typeof(string), typeof(ButtonListItemView),
                    string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
                    {
                        ((ButtonListItemView)bindable).ActionButton.Text = (string)newValue;
                    });

        public static readonly BindableProperty DescriptionProperty =
			BindableProperty.Create(nameof(Description), typeof(string), typeof(ButtonListItemView),
				string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
				{
					var control = (ButtonListItemView)bindable;
					var propertyValue = (string)newValue;
					control.DescriptionLabel.Text = propertyValue;
					// A null or empty description hides the label, so the row collapses to just
					// the button.
					control.DescriptionLabel.IsVisible = !string.IsNullOrEmpty(propertyValue);
				});

		public static readonly BindableProperty ClickCommandProperty =
		BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(ButtonListItemView),
				null, BindingMode.TwoWay, null, (bindable, value, newValue) =>
				{
					var control = (ButtonListItemView)bindable;
					var propertyValue = (ICommand)newValue;

					// Handing the command to the button means its click runs the command and its
					// enabled state follows CanExecute.
					control.ActionButton.Command = propertyValue;
				});
		
        BoxView _separatorLine;

        public ButtonListItemView()
        {
            InitializeComponent();

            // The separator is added after InitializeComponent, placed in column 0, row 1, below
            // the XAML content.
            this._separatorLine = new BoxView {BackgroundColor = Color.FromRgb (240, 240, 240), HeightRequest = 1.0};
            this.Children.Add (this._separatorLine, 0, 1);

            this.HasSeparator     = true;
            this.BackgroundColor = Color.White;
        }

        /// <summary>
        /// This is a plain property with no bindable backing; its value lives only in the
        /// separator's visibility.
        /// </summary>
        public bool HasSeparator
        {
            get { return this._separatorLine.IsVisible; }
            set { this._separatorLine.IsVisible = value; }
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

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
    }
}
