/*
 * Base view model for a searchable, sortable list with multiple selection, whose items come from a
 * data store that subclasses supply. Loaded fills AllItems through LoadAllFromDataStoreAsync.
 * RefreshList then filters AllItems by SearchText into the bound Items collection and sorts it by
 * name or time. Items report selection changes through SelectItemAction, which keeps the selected
 * list and raises the toolbar flags. Delete, send and invert act on that selected list, and a
 * delete goes through RemoveItemFromDataStoreAsync before the item leaves both AllItems and Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public abstract class ListBaseViewModel<T> : ConnectionBaseViewModel where T : ListItemViewModel
    {
        protected readonly IUserDialogs _userDialogs;
        private Command<T> _deleteItemCommand;
        private ICommand _deleteSelectedItemsCommand;
        private ICommand _invertSelectionCommand;
        private ObservableCollection<T> _items;
        /// <summary>
        /// Kept in step with each item's IsSelected flag by SelectItemAction and InvertSelection;
        /// it is readonly, so ListOfSelectedItemViewModels always hands out this same instance.
        /// </summary>
        private readonly List<T> _listOfSelectedItemViewModels;
        private string _searchText;
        private ICommand _sendSelectedItemsCommand;
        private ICommand _showSelectedItemOptionsCommand;

        protected ListBaseViewModel(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            _listOfSelectedItemViewModels = new List<T>();
            // Starts empty, so NoItemsAvailableText can take its first branch before the first
            // load has finished.
            AllItems = new List<T>();
        }

        public List<T> ListOfSelectedItemViewModels => _listOfSelectedItemViewModels;

        public SortBy Sortby { get; set; }

        public ObservableCollection<T> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }

        }

        /// <summary>
        /// The bar stays visible while a search is active, so a filter with few results can still
        /// be cleared; otherwise it appears only above six visible items, so 7 items show it and 6
        /// do not.
        /// </summary>
        public bool ShowSearchBar => !string.IsNullOrEmpty(SearchText) || Items != null && Items.Count > 6;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                // Every change of the search text rebuilds and re-sorts the visible list at once.
                RefreshList();
            }
        }

        public string NoItemsAvailableText
        {
            get
            {
                // The checks run in this order so an empty store gets the general message, even
                // though Items is empty then too; the filter message is used only when the store
                // has items and the filter hides them all.
                if (AllItems.Count == 0)
                {
                    return NoItemsAvailableTxt;
                }
                if (Items.Count == 0)
                {
                    return NoItemsAvailableForThisFilterTxt;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads Items.Count, so Items must already have been built by RefreshList.
        /// </summary>
        public bool NoItemsAvailable => Items.Count == 0;

        public string SortIcon => Sortby == SortBy.Name 
            ? "orderedbyname.png" 
            : "orderedbytime.png";

        /// <summary>
        /// Unlike the other commands, this one is not cached: each read makes a new Command.
        /// </summary>
        public ICommand ItemsSortingCommand => new Command(OnChangeSort);

        public ICommand ShowSelectedItemOptionsCommand
        {
            get
            {
                // Created on first read and reused after that.
                return _showSelectedItemOptionsCommand ??
                    (_showSelectedItemOptionsCommand = new Command(ShowSelectedItemOptions));
            }
        }

        public ICommand InvertSelectionCommand
        {
            get
            {
                return _invertSelectionCommand ??
                    (_invertSelectionCommand = new Command(InvertSelection));
            }
        }

        public ICommand DeleteItemCommand
        {
            get
            {
                // The deleted item is also dropped from the selection, and ShowSearchBar is raised
                // because the item count may fall to six or fewer.
                _deleteItemCommand = _deleteItemCommand ?? new Command<T>(async i =>
                        {
                            await DeleteItemAsync(i);
                            _listOfSelectedItemViewModels.Remove(i);
                            RaisePropertyChanged("ShowSearchBar");
                        }
                    );

                return _deleteItemCommand;
            }
        }

        public ICommand DeleteSelectedItemsCommand
        {
            get
            {
                return _deleteSelectedItemsCommand ?? (_deleteSelectedItemsCommand = new Command(DeleteSelectedItems));
            }
        }

        public ICommand SendSelectedItemsCommand
        {
            get
            {
                return _sendSelectedItemsCommand ??
                    (_sendSelectedItemsCommand = new Command(async () => await SendSelectedItems()));
            }
        }

        /// <summary>
        /// Every item from the data store, unfiltered; Items is derived from it.
        /// </summary>
        public List<T> AllItems { get; set; }

        public bool HasSelection => _listOfSelectedItemViewModels.Count > 0;

        public bool HasSingleSelection => _listOfSelectedItemViewModels.Count == 1;

        /// <summary>
        /// These toolbar flags all mirror HasSelection, and only UpdateToolBarItems announces their
        /// changes.
        /// </summary>
        public bool ShowIOSSecondaryToolBarItem
        {
            get { return HasSelection; }
        }

        public bool ShowDeleteToolBarItem
        {
            get { return HasSelection; }
        }

        public bool ShowInvertSelectionToolBarItem
        {
            get { return HasSelection; }
        }

        public bool ShowSendCommissioningsReportToolBarItem
        {
            get { return HasSelection; }
        }

        public bool ShowSendPasswordReportToolBarItem
        {
            get { return HasSelection; }
        }

        public bool ShowSendSelectedItemsCommandToolBarItem
        {
            get { return HasSelection; }
        }

        public enum SortBy
        {
            Name,
            Time
        }

        /// <summary>
        /// Runs after the item's IsSelected flag has changed, so that flag decides whether the item
        /// is added or removed; the cast throws InvalidCastException if the item is not a T.
        /// </summary>
        public virtual void SelectItemAction(ListItemViewModel selItemViewModel)
        {
            var item = (T)selItemViewModel;
            if (item.IsSelected)
            {
                _listOfSelectedItemViewModels.Add(item);
            }
            else
            {
                _listOfSelectedItemViewModels.Remove(item);
            }
            UpdateToolBarItems();
        }

        /// <summary>
        /// When sorting by name, this is the first key and the date selector below is the second.
        /// </summary>
        protected abstract Func<T, string> ItemSortNameSelector { get; }

        protected abstract Func<T, DateTime> ItemSortDateSelector { get; }

        /// <summary>
        /// Each call toggles between Name and Time, re-sorts Items in place and updates the icon.
        /// </summary>
        private void OnChangeSort()
        {
            Sortby = Sortby == SortBy.Name
                ? SortBy.Time
                : SortBy.Name;

            Sort();

            RaisePropertyChanged("SortIcon");
        }

        /// <summary>
        /// LoadItemsAsync catches its own exceptions, so none escape this async void method.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();

            await LoadItemsAsync();
        }

        /// <summary>
        /// On failure AllItems keeps its previous contents, and the error is traced, tracked and
        /// shown for 2000 ms; the finally block hides the loading indicator in every case.
        /// </summary>
        private async Task LoadItemsAsync()
        {
            try
            {
                _userDialogs.ShowLoading();
                AllItems = await LoadAllFromDataStoreAsync();
                RefreshList();
            }
            catch (Exception exception)
            {
                Mvx.Trace(exception.Message);
                Track.TrackError(exception, GetType().Name, "LoadItemsAsync");
                _userDialogs.ShowError(AppResources.LoadError, 2000);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        protected virtual void RefreshList()
        {
            // The match is a case-insensitive substring test, so searching "lamp" keeps an item
            // named "Desk Lamp"; an empty or null search keeps every item.
            var items = string.IsNullOrEmpty(SearchText)
                ? AllItems
                : AllItems.Where(x => x.Name.ToLower().Contains(SearchText.ToLower()));
            // Writes the field rather than the property, so Items is announced once, after
            // sorting.
            _items = new ObservableCollection<T>(items);
            // Sort works on this new collection, so it has to come after the assignment.
            Sort();

            RaisePropertyChanged("Items");
            RaisePropertyChanged("ShowSearchBar");
            RaisePropertyChanged("NoItemsAvailableText");
            RaisePropertyChanged("NoItemsAvailable");
        }

        /// <summary>
        /// Sorts Items in place; the bool flags are passed unchanged to the sorting extensions. The
        /// default case throws for any value that is neither Name nor Time.
        /// </summary>
        protected virtual void Sort()
        {
            switch (Sortby)
            {
                case SortBy.Name:
                    Items.SortWith2Keys(ItemSortNameSelector, ItemSortDateSelector, false, true);
                    break;
                case SortBy.Time:
                    Items.Sort(ItemSortDateSelector, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected abstract string NoItemsAvailableTxt { get; }

        protected abstract string NoItemsAvailableForThisFilterTxt { get; }

        protected abstract void ClickItemAction(ListItemViewModel selItemViewModel);

        /// <summary>
        /// None of these properties raises change notification by itself, so each one is raised
        /// here.
        /// </summary>
        private void UpdateToolBarItems()
        {
            RaisePropertyChanged("HasSelection");
            RaisePropertyChanged("HasSingleSelection");
            RaisePropertyChanged("ShowDeleteToolBarItem");
            RaisePropertyChanged("ShowInvertSelectionToolBarItem");
            RaisePropertyChanged("ShowSendCommissioningsReportToolBarItem");
            RaisePropertyChanged("ShowSendPasswordReportToolBarItem");
            RaisePropertyChanged("ShowSendSelectedItemsCommandToolBarItem");
            RaisePropertyChanged("ShowIOSSecondaryToolBarItem");
        }

        protected abstract Task<List<T>> LoadAllFromDataStoreAsync();

        /// <summary>
        /// Overrides can add to this list; the base adds Share, which sends the selection, and
        /// Invert selection.
        /// </summary>
        protected virtual List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            actions.Add(new ActionSheetOption(AppResources.Share, async () => await SendSelectedItems()));
            actions.Add(new ActionSheetOption(AppResources.InvertSelection, InvertSelection));

            return actions;
        }

        /// <summary>
        /// Delete is given as the destructive option rather than in Options; Cancel has no action.
        /// </summary>
        private void ShowSelectedItemOptions()
        {
            var config = new ActionSheetConfig
            {
                Options = AddContextMenuActions(new List<ActionSheetOption>()),
                Cancel = new ActionSheetOption(AppResources.Cancel),
                Destructive = new ActionSheetOption(AppResources.Delete, DeleteSelectedItems),
                Title = AppResources.Options
            };
            _userDialogs.ActionSheet(config);
        }

        /// <summary>
        /// Flips every visible item and rebuilds the selection from Items only, so selected items
        /// hidden by the search filter leave the list but keep their own IsSelected flag.
        /// </summary>
        protected void InvertSelection()
        {
            _listOfSelectedItemViewModels.Clear();
            foreach (var item in Items)
            {
                item.SetSelected(!item.IsSelected);
                if (item.IsSelected)
                {
                    _listOfSelectedItemViewModels.Add(item);
                }
            }

            UpdateToolBarItems();
        }

        /// <summary>
        /// The item leaves AllItems and Items only if the store removal does not throw; a thrown
        /// exception is logged as a warning and the item stays listed.
        /// </summary>
        protected virtual async Task DeleteItemAsync(T item)
        {
            try
            {
                await RemoveItemFromDataStoreAsync(item);
                AllItems.Remove(item);
                Items.Remove(item);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, GetType().Name, "DeleteItemAsync");
            }
        }

        /// <summary>
        /// With more than one item selected, the loop deletes each one; with exactly one, the Where
        /// predicate is false and the item is deleted after the loop. The base DeleteItemAsync does
        /// not change this list, so it can be iterated here and is cleared at the end.
        /// </summary>
        private async void DeleteSelectedItems()
        {
            foreach (var item in _listOfSelectedItemViewModels.Where(item => _listOfSelectedItemViewModels.Count > 1))
            {
                await DeleteItemAsync(item);
            }
            if (_listOfSelectedItemViewModels.Count == 1)
            {
                await DeleteItemAsync(_listOfSelectedItemViewModels[0]);
            }

            _listOfSelectedItemViewModels.Clear();

            UpdateToolBarItems();
            RaisePropertyChanged("ShowSearchBar");
        }

        protected abstract Task RemoveItemFromDataStoreAsync(T item);

        /// <summary>
        /// Passes a copy, so the override gets the selection as it was, unaffected by the Clear
        /// that follows; nothing is sent when the selection is empty.
        /// </summary>
        protected async Task SendSelectedItems()
        {
            var selectedItems = _listOfSelectedItemViewModels.ToList();
            if (selectedItems.Count > 0)
            {
                await SendSelectedItemsAsync(selectedItems);
                _listOfSelectedItemViewModels.Clear();
            }
        }

        /// <summary>
        /// Does nothing and completes at once.
        /// </summary>
        protected virtual Task SendSelectedItemsAsync(List<T> selectedItems)
        {
            return Task.FromResult(0);
        }
    }
}
