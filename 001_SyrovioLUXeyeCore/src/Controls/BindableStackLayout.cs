/*
 * Renders each element of a bound list as a child view. The view type is found from the element's
 * type name, and the element becomes that view's BindingContext. Observable lists are followed for
 * Add and Remove changes. The property's changing callback unsubscribes from the old list before
 * its changed callback rebuilds the children and subscribes to the new one.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class BindableStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof (IList), typeof (BindableStackLayout), null,
            BindingMode.OneWay,
            null,
            (bindableObject, oldValue, newValue) => ((BindableStackLayout) bindableObject).ItemsSourceChanged(),
            (bindableObject, oldValue, newValue) => ((BindableStackLayout) bindableObject).ItemsSourceChanging());

        public IList ItemsSource
        {
            get { return (IList) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }


        protected virtual void ItemsSourceChanged()
        {
            // Every rebind discards all existing child views, even when the new list holds the
            // same elements.
            Children.Clear();
            if (ItemsSource == null)
                return;

            AddItems(ItemsSource);

            // Only a list that implements INotifyCollectionChanged is observed. Any other list is
            // drawn once and not updated later.
            var observer = ItemsSource as INotifyCollectionChanged;
            if (observer != null)
                observer.CollectionChanged += ItemsSourceCollectionChanged;
        }

        protected virtual void AddItems(IList items)
        {
            foreach (var item in items)
            {
                // One new view is created per element, and views are not reused between elements.
                var view = LoadView(item.GetType());

                // A missing or non-View type stops the whole add with an exception, and any views
                // created before it stay in Children.
                if (view == null)
                    throw new Exception(string.Format("Failed to create stpe view for viewmodel {0}",
                        item.GetType().Name));

                view.BindingContext = item;

                Children.Add(view);
            }
        }

        protected virtual void ItemsSourceChanging()
        {
            var observer = ItemsSource as INotifyCollectionChanged;
            if (observer != null)
                observer.CollectionChanged -= ItemsSourceCollectionChanged;
        }

        protected virtual void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New views are appended at the end, whatever index the change reports.
                    AddItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems);
                    break;
                // Replace, Move and Reset are not handled and throw here, and
                // ObservableCollection.Clear raises a Reset.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected virtual void RemoveItems(IList items)
        {
            foreach (var item in items)
            {
                // Matches by reference equality on BindingContext. First throws if no child holds
                // the removed item.
                var itemFound = Children.First(c => c.BindingContext == item);
                Children.Remove(itemFound);
            }
        }

        private View LoadView(Type viewModelType)
        {
            var viewType = GetViewType(viewModelType);

            if (viewType == null)
            {
                Mvx.Trace("View not found for {0}", viewModelType.Name);
                return null;
            }

            var view = Activator.CreateInstance(viewType) as View;

            if (view == null)
                Mvx.Error("StackPanel: Failed to create View {0}", viewModelType.Name);

            return view;
        }

        protected virtual Type GetViewType(Type viewModelType)
        {
            // Every occurrence of the text is replaced, so StepOneViewModel becomes StepOneView.
            // The name match ignores case and looks only in the view model's own assembly.
            var viewName = viewModelType.Name.Replace("ViewModel", "View");

            return viewModelType.GetTypeInfo().Assembly.CreatableTypes()
                .FirstOrDefault(t => string.Equals(t.Name, viewName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
