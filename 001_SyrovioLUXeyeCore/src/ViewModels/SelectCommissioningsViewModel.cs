/*
 * Lets the user tick commissionings from a list the caller supplies, and hands the result back
 * through the same parameter object. Rows are built from Parameter.Commissionings and pre-ticked
 * from SelectedCommissionings. Each tick or untick edits that id list in place, so the caller
 * reads the final selection from the list it passed in. OK closes the page and then runs the
 * caller's callback.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using Converters;
    using Models.App;
    using Xamarin.Forms;

    #endregion

    public class SelectCommissioningsViewModel : ListBaseViewModel<CommissioningViewModel>
    {
        #region Constructors

        public SelectCommissioningsViewModel(IUserDialogs userDialogs)
            : base(userDialogs)
        {
            Title = Resources.AppResources.SelectedCommissionings;
            Items = new System.Collections.ObjectModel.ObservableCollection<CommissioningViewModel>();
            Sortby = SortBy.Time;
        }

        #endregion

        #region Fields

        protected override string NoItemsAvailableTxt => Resources.AppResources.NoCommissioningsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt
            => Resources.AppResources.NoCommissioningsAvailableForThisFilter;

        /// <summary>
        /// Name sorting uses the device name, not the composed "Id - name" row text.
        /// </summary>
        protected override Func<CommissioningViewModel, string> ItemSortNameSelector => p => p.Commissioning.DeviceInfo.Name;

        protected override Func<CommissioningViewModel, DateTime> ItemSortDateSelector => p => p.Date;

        #endregion

        #region Methods

        /// <summary>
        /// Nothing is read from storage: the rows come from the parameter and are returned in an
        /// already completed task.
        /// </summary>
        protected override Task<List<CommissioningViewModel>> LoadAllFromDataStoreAsync()
        {
            List<CommissioningViewModel> cVmCollection = new List<CommissioningViewModel>();

            foreach (Commissioning commis in ClassParameter.Commissionings)
            {
                // No click action is passed, so taps act only through selection.
                CommissioningViewModel cVm = new CommissioningViewModel(commis, SelectItemAction, null);

                cVmCollection.Add(cVm);

                if (ClassParameter.SelectedCommissionings.Contains(commis.Id))
                {
                    cVm.SetSelected(true);
                }
            }

            return Task.FromResult(cVmCollection);
        }


        public Parameter ClassParameter => (Parameter)base.ClassParameter;

        /// <summary>
        /// Reads the row's IsSelected to decide whether to add or remove its id. In
        /// single-selection mode, ticking B while A is stored unticks every other ticked row,
        /// clears the list and then adds B, leaving [B]. The Contains check keeps each id at most
        /// once.
        /// </summary>
        public override void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            Debug.Assert(ClassParameter.SelectedCommissionings != null, "Need to provide SelectedCommissionings");

            // This is the caller's own list instance, so edits here are visible to whoever built
            // the parameter.
            List<int> selItems = ClassParameter.SelectedCommissionings;
            CommissioningViewModel cVm = (CommissioningViewModel)listItemViewModel;
            int cId = cVm.Commissioning.Id;

            if (cVm.IsSelected)
            {
                if (!ClassParameter.AllowMultipleSelection && selItems.Count > 0)
                {
                    foreach (CommissioningViewModel commissioningViewModel in Items.Where(x => x.IsSelected))
                    {
                        if (cVm != commissioningViewModel)
                        {
                            commissioningViewModel.SetSelected(false);
                        }
                    }

                    selItems.Clear();
                }

                if (!selItems.Contains(cId))
                {
                    selItems.Add(cId);
                }
            }
            else
            {
                selItems.Remove(cId);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// A new Command is created on every read of this property.
        /// </summary>
        public ICommand OkCommand => new Command(OnOk);

        #endregion

        #region Events Handler

        private void OnOk()
        {
            // The page is closed before the callback runs.
            Cancel();
            ClassParameter?.OnOk.Invoke();
        }

        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
        }

        /// <summary>
        /// Removal reports completion without changing any list.
        /// </summary>
        protected override Task RemoveItemFromDataStoreAsync(CommissioningViewModel item) =>
            Task.FromResult(true);

        #endregion

        #region Nested Types

        /// <summary>
        /// Carries the input rows, the shared selection list and the OK callback.
        /// AllowMultipleSelection is get-only and set to true here, so it is always true.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                : base(isModal)
            {
                Commissionings = new List<Commissioning>();
                SelectedCommissionings = new List<int>();
                AllowMultipleSelection = true;
            }

            #region Properties

            public List<Commissioning> Commissionings { get; set; }

            public List<int> SelectedCommissionings { get; set; }

            public Action OnOk { get; set; }

            public bool AllowMultipleSelection { get; }

            #endregion
        }

        #endregion
    }
}
