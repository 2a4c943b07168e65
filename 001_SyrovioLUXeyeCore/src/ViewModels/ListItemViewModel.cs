using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// One row of a list: name, description and icon, a selection state, and the actions the list
    /// runs when the row is selected or clicked.
    /// </summary>
    public class ListItemViewModel : MvxNotifyPropertyChanged
    {
        private string _name;
        private string _description;
        private string _itemIconSource;
        private ICommand _clickItemCommand;

        public ListItemViewModel(Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction = null)
        {
            SelectItemAction = selectItemAction;
            ClickItemAction = clickItemAction;
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public virtual string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// File name of the row's image.
        /// </summary>
        public string ItemIconSource
        {
            get { return _itemIconSource; }
            set
            {
                _itemIconSource = value;
                RaisePropertyChanged(nameof(ItemIconSource));
                RaisePropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// The name the item templates bind the image to.
        /// </summary>
        public string Icon => ItemIconSource;

        public bool IsSelected { get; private set; }

        /// <summary>
        /// Whether the row shows its selection mark.
        /// </summary>
        public bool IsSelectingAllowed { get; set; } = true;

        public Action<ListItemViewModel> SelectItemAction { get; }

        public Action<ListItemViewModel> ClickItemAction { get; set; }

        /// <summary>
        /// Null while the row has no click action.
        /// </summary>
        public ICommand ClickItemCommand => ClickItemAction == null
            ? null
            : _clickItemCommand ?? (_clickItemCommand = new Command(() => ClickItemAction?.Invoke(this)));

        public void SetSelected(bool isSelected)
        {
            IsSelected = isSelected;
            RaisePropertyChanged(nameof(IsSelected));
        }
    }
}
