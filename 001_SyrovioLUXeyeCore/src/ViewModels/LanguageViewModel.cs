/*
 * Lists the supported languages as selectable items with the current one preselected. The first
 * tap on an item selects it; a tap on an item that is already selected makes it the current
 * language and navigates to the master-detail view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class LanguageViewModel : ConnectionBaseViewModel
    {
        public LanguageViewModel()
        {
            Title = AppResources.Language;
        }

        /// <summary>
        /// The direct cast throws for any other item type, so the null check only catches a null
        /// argument.
        /// </summary>
        private void SelectLanguage(ListItemViewModel listItemViewModel)
        {
            var  languageDetailViewModel = (LanguageDetailViewModel)listItemViewModel;
            if (languageDetailViewModel == null) return;
            if (!languageDetailViewModel.IsSelected)
            {
                languageDetailViewModel.SetSelected(true);
            }
            else
            {
                LocalizationService.CurrentLanguage = languageDetailViewModel.Language;
                this.ShowViewModel<MasterDetailViewModel>();
            }

        }

        /// <summary>
        /// Built in Start, so it is null until Start runs.
        /// </summary>
        public List<LanguageDetailViewModel> Languages { get; private set; }

        public override void Start()
        {
            base.Start();

            Languages = LocalizationService.SupportedLanguages.Select(l => new LanguageDetailViewModel(l, SelectLanguage)).ToList();
            var currentLanguage = LocalizationService.CurrentLanguage;
            // Single throws unless exactly one supported language equals the current one.
            Languages.Single(l => l.Language == currentLanguage).SetSelected(true);
        }
    }
}
