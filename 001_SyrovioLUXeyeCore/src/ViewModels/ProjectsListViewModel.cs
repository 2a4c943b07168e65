/*
 * Lists the stored projects from IProjectDataStore and handles creating and editing them through
 * ProjectViewModel. Opening an item loads its devices, remembers the item and passes
 * OnUpdateProjectAsync as the save callback, which writes the project back and refreshes that
 * item. The add command opens a modal editor on a new Project held only in memory. That project's
 * callback inserts it into the store and adds it to the list only after the editor saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class ProjectsListViewModel : ListBaseViewModel<ProjectItemViewModel>
    {
        #region Fields

        private readonly IProjectDataStore _projectDataStore;
        
        /// <summary>
        /// The item whose project screen was opened last; OnUpdateProjectAsync saves and refreshes
        /// this item.
        /// </summary>
        private ProjectItemViewModel _currentProjectItemViewModel;

        private ICommand _addNewProjectCommand;
        private ICommand _sendPasswordReportCommand;
        private ICommand _sendCommissioningsReport;

        #endregion
        #region Constructors

        public ProjectsListViewModel(IProjectDataStore projectDataStore, IUserDialogs userDialogs) : base(userDialogs)
        {
            _projectDataStore = projectDataStore;

            // Starts in time sort mode, keyed by CreationDate through ItemSortDateSelector.
            Sortby = SortBy.Time;

            Title = AppResources.Projects;

            Items = new System.Collections.ObjectModel.ObservableCollection<ProjectItemViewModel>();
        }

        #endregion
        #region Properties

        protected override Func<ProjectItemViewModel, string> ItemSortNameSelector
        {
            get { return p => p.Name; }
        }

        protected override Func<ProjectItemViewModel, DateTime> ItemSortDateSelector
        {
            get { return p => p.Project.CreationDate; }
        }

        protected override string NoItemsAvailableTxt
        {
            get { return AppResources.NoProjectsAvailable; }
        }

        protected override string NoItemsAvailableForThisFilterTxt
        {
            get { return AppResources.NoProjectsAvailableForThisFilter; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// async void: an exception from loading devices is caught and tracked here. Devices are loaded
        /// before navigation so the project screen can count them.
        /// </summary>
        protected override async void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            // Remembered before loading, so the save callback passed below refers to this item.
            _currentProjectItemViewModel = (ProjectItemViewModel)selItemViewModel;

            try
            {
                await _projectDataStore.LoadDevicesAsync(_currentProjectItemViewModel.Project);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, "ProjectsListViewModel", "ClickItemAction");
                // On a load failure the warning is tracked and no screen opens.
                return;
            }

            // Default mode keeps the editor open after saving. The Project object is shared, so
            // edits made in the editor change the item's project directly.
            ShowViewModel<ProjectViewModel>(new ProjectViewModel.Parameter(false)
            {
                Project = _currentProjectItemViewModel.Project,
                SaveProject = OnUpdateProjectAsync,
                ViewMode = ViewMode.Default,
                Title = AppResources.Project
            });
        }

        protected override async Task<List<ProjectItemViewModel>> LoadAllFromDataStoreAsync()
        {
            var projects = await _projectDataStore.LoadAllAsync();
            // Each project gets this view model's select and click handlers, so taps come back to
            // ClickItemAction.
            return projects.Select(p => new ProjectItemViewModel(p, SelectItemAction, ClickItemAction)).ToList();
        }

        protected override List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            // Only Invert selection is added to the given list; the base entries are not requested
            // here.
            actions.Add(new ActionSheetOption(AppResources.InvertSelection, InvertSelection));
            return actions;
        }

        protected override Task RemoveItemFromDataStoreAsync(ProjectItemViewModel item)
        {
            return _projectDataStore.RemoveAsync(item.Project);
        }

        #endregion

        #region Commands

        public ICommand AddNewProjectCommand => _addNewProjectCommand ?? (_addNewProjectCommand = new Command(AddNewProject));
        private void AddNewProject()
        {
            // The project exists only in memory until the editor saves.
            var newProject = new Project {CreationDate = DateTime.Now};

            // Modal create mode: ProjectViewModel closes itself on save and then runs the
            // callback. The callback inserts this project through SaveNewProjectAsync, and it only
            // runs from the editor's save.
            ShowModalViewModel<ProjectViewModel>(new ProjectViewModel.Parameter(true)
            {
                Project = newProject,
                SaveProject = async () => await SaveNewProjectAsync(newProject),
                ViewMode = ViewMode.Create,
                Title = AppResources.CreateProject
            });
        }

        public ICommand SendPasswordReportCommand => _sendPasswordReportCommand ?? (_sendPasswordReportCommand = new Command(SendPasswordReport));
        private void SendPasswordReport()
        {

        }

        public ICommand SendCommissioningsReport => _sendCommissioningsReport ?? (_sendCommissioningsReport = new Command(SendCommissionings));
        private void SendCommissionings()
        {

        }

        #endregion

        #region Helpers

        private async void OnUpdateProjectAsync()
        {
            try
            {
                await _projectDataStore.UpdateAsync(_currentProjectItemViewModel.Project);
                // The item wraps the same Project, so raising all its properties shows the saved
                // name and description in the list.
                _currentProjectItemViewModel.RaiseAllPropertiesChanged();
                _userDialogs.ShowSuccess(string.Empty);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, "ProjectsListViewModel", "OnUpdateProjectAsync");
                // Any store failure is tracked and reported, and the in-memory project keeps the
                // edited values.
                _userDialogs.ShowError(AppResources.UpdateProjectError);
            }
        }

        private async Task SaveNewProjectAsync(Project project)
        {
            try
            {
                // The item joins AllItems only after the insert succeeds, and RefreshList follows.
                await _projectDataStore.InsertAsync(project);
                var projectViewModel = new ProjectItemViewModel(project, SelectItemAction, ClickItemAction);
                AllItems.Add(projectViewModel);
                RefreshList();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, "ProjectsListViewModel", "SaveNewProjectAsync");
                _userDialogs.ShowError(AppResources.SaveNewProjectError);
            }
        }

        #endregion
    }
}
