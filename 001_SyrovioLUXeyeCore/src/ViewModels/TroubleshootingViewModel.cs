/*
 * Shows one level of a troubleshooting tree. Picking an option that has child options opens a new
 * instance of the same screen with those children as its list, so the tree is walked one screen
 * per level.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class TroubleshootingViewModel : ConnectionBaseViewModel
    {
        public TroubleshootingViewModel()
        {
            Title = Resources.AppResources.Troubleshooting;
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>();
        }

        public List<TroubleshootingOptionViewModel> TroubleshootingOptionList { get; set; }

        /// <summary>
        /// The getter always returns null, so a binding that reads it back never sees a selection;
        /// the setter acts only on non-null values and then notifies.
        /// </summary>
        public TroubleshootingOptionViewModel TroubleshootingOptionSelected
        {
            get
            {
                return null;
            }
            set
            {
                if(value != null)
                    NextStep(value);
                
                RaisePropertyChanged(nameof(TroubleshootingOptionSelected));
            }
        }

        private void NextStep(TroubleshootingOptionViewModel optionViewModel)
        {
            // A leaf option, whose child list is empty, does nothing when picked.
            if (optionViewModel.TroubleshootingOptionList.Count > 0)
            {
                ShowViewModel<TroubleshootingViewModel>(new TroubleshootingViewModel.Parameter(false) { TroubleshootingOptionViewModels = optionViewModel.TroubleshootingOptionList });
            }
        }

        public override void Start()
        {
            base.Start();
            // With no parameter, or a parameter of another type, the list becomes empty rather
            // than null.
            TroubleshootingOptionList = (ClassParameter as Parameter)?.TroubleshootingOptionViewModels ?? new List<TroubleshootingOptionViewModel>();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public List<TroubleshootingOptionViewModel> TroubleshootingOptionViewModels { get; set; }
        }
    }

    /// <summary>
    /// A tree node whose child list starts empty, which makes it a leaf until children are added.
    /// </summary>
    public class TroubleshootingOptionViewModel
    {
        public List<TroubleshootingOptionViewModel> TroubleshootingOptionList { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public TroubleshootingOptionViewModel()
        {
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>();
        }
    }

}
