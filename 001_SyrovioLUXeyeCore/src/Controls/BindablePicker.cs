/*
 * Extends the Forms Picker so it can be filled from a bound collection and can report a bound
 * selected object instead of an index. The picker's Items hold only each source element's ToString
 * text. SelectedItem and SelectedIndex are kept in step by scanning the source in order, and
 * elements that are PickerItemViewModel are compared and returned by their Data. When the source
 * raises collection changes, a handler mirrors them into Items, and that handler is swapped out
 * each time a new source is bound.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class BindablePicker : Picker
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource",
            typeof (IEnumerable), typeof (BindablePicker), defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnItemsSourcePropertyChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem",
            typeof (object), typeof (BindablePicker), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedItemPropertyChanged);

        /// <summary>
        /// Kept so the handler attached to the current source can be detached when another source
        /// is bound.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        public BindablePicker()
        {
            // Turns a user's pick into SelectedItem. Together with OnSelectedItemPropertyChanged,
            // this keeps both directions in step.
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnItemsSourcePropertyChanged(BindableObject bindable, object value, object newValue)
        {
            var picker = (BindablePicker) bindable;
            var oldCollection = value as INotifyCollectionChanged;
            // Detaches from the previous source before anything is attached to the new one, so the
            // old collection can no longer edit this picker.
            if (oldCollection != null && picker._collectionChangedHandler != null)
                oldCollection.CollectionChanged -= picker._collectionChangedHandler;
            picker._collectionChangedHandler = null;

            var notifyCollection = newValue as INotifyCollectionChanged;

            if (notifyCollection != null)
            {
                // Incremental changes are copied as text. New items go to their index, removed
                // items are matched by their text, and a reset rebuilds the list.
                picker._collectionChangedHandler = (sender, args) =>
                {
                    if (args.Action == NotifyCollectionChangedAction.Reset)
                    {
                        picker.Items.Clear();
                        // A reset rereads the collection captured as newValue, which is the one
                        // this handler was attached to.
                        foreach (var item in (IEnumerable) newValue)
                            picker.Items.Add((item ?? "").ToString());
                        return;
                    }

                    if (args.OldItems != null)
                    {
                        foreach (var oldItem in args.OldItems)
                            picker.Items.Remove((oldItem ?? "").ToString());
                    }

                    if (args.NewItems != null)
                    {
                        var insertIndex = args.NewStartingIndex;
                        foreach (var newItem in args.NewItems)
                        {
                            // Items go in at NewStartingIndex, and the index advances for each
                            // one; an index of -1 or one past the end appends instead. For
                            // example, adding two items at index 1 to three entries inserts them
                            // at positions 1 and 2.
                            if (insertIndex >= 0 && insertIndex <= picker.Items.Count)
                                picker.Items.Insert(insertIndex++, (newItem ?? "").ToString());
                            else
                                picker.Items.Add((newItem ?? "").ToString());
                        }
                    }
                };
                notifyCollection.CollectionChanged += picker._collectionChangedHandler;
            }

            // A null source returns here and leaves the current Items as they were.
            if (newValue == null)
                return;

            // Any source, observable or not, is copied in full once when it is bound. Null
            // elements become empty strings.
            picker.Items.Clear();

            foreach (var item in (IEnumerable) newValue)
                picker.Items.Add((item ?? "").ToString());
        }

        private static void OnSelectedItemPropertyChanged(BindableObject bindable, object value, object newValue)
        {
            var picker = (BindablePicker) bindable;
            if (picker.ItemsSource != null)
                picker.SelectedIndex = picker.IndexOf(picker.SelectedItem);
        }

        private void OnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // Index -1 means nothing is chosen and is ignored, so SelectedItem is not set to null.
            // Writing SelectedItem here calls back into OnSelectedItemPropertyChanged, which sets
            // the same index again.
            if (ItemsSource != null && SelectedIndex != -1)
                SelectedItem = ElementAt(SelectedIndex);
        }

        /// <summary>
        /// For a wrapper, the value that counts is its Data, so SelectedItem holds the Data and not
        /// the PickerItemViewModel itself.
        /// </summary>
        private bool SpecialPickerItemEquals(object enumerableObj, object selectedItem)
        {
            var pickerItem = enumerableObj as PickerItemViewModel;
            if (pickerItem != null)
                return pickerItem.Data.Equals(selectedItem);

            return enumerableObj.Equals(selectedItem);
        }

        private object SpecialPickerItemGet(object obj)
        {
            var pickerItem = obj as PickerItemViewModel;
            if (pickerItem != null)
                return pickerItem.Data;

            return obj;
        }

        /// <summary>
        /// A linear scan in enumeration order. For example, with wrappers whose Data are 5 and 7,
        /// IndexOf(7) returns 1.
        /// </summary>
        private int IndexOf(object obj)
        {
            var enumerator = ItemsSource.GetEnumerator();
            enumerator.Reset();

            var index = 0;

            while (enumerator.MoveNext())
            {
                var enumObj = enumerator.Current;

                if (SpecialPickerItemEquals(enumObj, obj))
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Walks to the given position and unwraps the element there. An index past the end returns
        /// null.
        /// </summary>
        private object ElementAt(int index)
        {
            var enumerator = ItemsSource.GetEnumerator();
            enumerator.Reset();

            var counter = 0;

            while (enumerator.MoveNext())
            {
                if (counter == index)
                {
                    return SpecialPickerItemGet(enumerator.Current);
                }

                counter++;
            }

            return null;
        }
    }
}
