using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    /// <summary>
    /// Base of the app's pages. It shows the view model's Title, drives the view model's lifecycle
    /// (Loaded when it becomes the binding context, Resumed on appearing, Suspended on
    /// disappearing), merges the toolbar items of the running platform into ToolbarItems and
    /// leaves out hidden HideableToolbarItems, and puts a connection status indicator into row 0
    /// of a Grid content (every page keeps that row for it).
    /// </summary>
    public class BaseView : ContentPage
    {
        public static readonly BindableProperty IsTabProperty =
            BindableProperty.Create(nameof(IsTab), typeof(bool), typeof(BaseView), false);

        private List<ToolbarItem> _allToolbarItems;
        private object _startedViewModel;

        public BaseView()
        {
            IosToolbarItems = new ObservableCollection<ToolbarItem>();
            AndroidToolbarItems = new ObservableCollection<ToolbarItem>();
        }

        /// <summary>
        /// A tab of a tabbed page. A tab's view model that its XAML creates is started here, as no
        /// navigation starts it.
        /// </summary>
        public bool IsTab
        {
            get { return (bool)GetValue(IsTabProperty); }
            set { SetValue(IsTabProperty, value); }
        }

        public IList<ToolbarItem> IosToolbarItems { get; }

        public IList<ToolbarItem> AndroidToolbarItems { get; }

        private BaseViewModel ViewModel => BindingContext as BaseViewModel;

        protected virtual ConnectionStatusIndicator CreateConnectionStatusIndicator()
        {
            var indicator = new ConnectionStatusIndicator();
            indicator.SetBinding(ConnectionStatusIndicator.DeviceStateProperty, "CurrentDeviceState");
            return indicator;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ContentProperty.PropertyName && Content is Grid grid)
            {
                var indicator = CreateConnectionStatusIndicator();
                Grid.SetRow(indicator, 0);
                Grid.SetColumnSpan(indicator, System.Math.Max(1, grid.ColumnDefinitions.Count));
                grid.Children.Add(indicator);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            UpdateToolbarItems();

            // Only a view model given to this page drives it; one inherited from a parent page is
            // driven there.
            if (!IsSet(BindingContextProperty))
            {
                return;
            }

            if (!IsSet(TitleProperty))
            {
                this.SetBinding(TitleProperty, nameof(BaseViewModel.Title));
            }

            if (IsTab && ViewModel != null && _startedViewModel != ViewModel)
            {
                _startedViewModel = ViewModel;
                ViewModel.Start();
            }

            ViewModel?.Loaded();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            UpdateToolbarItems();

            if (IsSet(BindingContextProperty))
            {
                ViewModel?.Resumed();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (IsSet(BindingContextProperty))
            {
                ViewModel?.Suspended();
            }
        }

        /// <summary>
        /// On its first call, takes the items of ToolbarItems and of the running platform's list as
        /// the page's items; then keeps ToolbarItems to those of them that are not hidden.
        /// </summary>
        private void UpdateToolbarItems()
        {
            if (_allToolbarItems == null)
            {
                var platformItems = Device.RuntimePlatform == Device.iOS ? IosToolbarItems
                    : Device.RuntimePlatform == Device.Android ? AndroidToolbarItems
                    : new List<ToolbarItem>();
                _allToolbarItems = ToolbarItems.Concat(platformItems).ToList();
                foreach (var item in _allToolbarItems.OfType<HideableToolbarItem>())
                {
                    item.PropertyChanged += OnToolbarItemPropertyChanged;
                }
            }

            // Hidden items are not children of the page, so they get its binding context here.
            foreach (var item in _allToolbarItems)
            {
                SetInheritedBindingContext(item, BindingContext);
            }

            var visibleItems = _allToolbarItems.Where(i => (i as HideableToolbarItem)?.IsVisible ?? true).ToList();
            if (!ToolbarItems.SequenceEqual(visibleItems))
            {
                ToolbarItems.Clear();
                foreach (var item in visibleItems)
                {
                    ToolbarItems.Add(item);
                }
            }
        }

        private void OnToolbarItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == HideableToolbarItem.IsVisibleProperty.PropertyName)
            {
                UpdateToolbarItems();
            }
        }
    }
}
