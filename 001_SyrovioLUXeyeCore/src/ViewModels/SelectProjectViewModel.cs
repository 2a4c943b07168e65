/*
 * Presents the caller's projects as a searchable tick list that can be sorted by name or creation
 * date. The chosen project ids go straight into the parameter's SelectedProjects list. Start
 * builds one row per project and pre-ticks stored ids. SelectItemAction keeps the id list in step
 * with each tick, and OK closes the page before invoking the caller's callback.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;
    using Models.App;
    using Utils;
    using Xamarin.Forms;

    #endregion

    public class SelectProjectViewModel : ConnectionBaseViewModel
    {
        #region Constructors

        public SelectProjectViewModel()
        {
            Title = Resources.AppResources.SelectProjectViewModel_SelectProjectViewModel_SelectProjectsTitle;
            _sortby = SortBy.Time;
            _projects = new ObservableCollection<ProjectItemViewModel>();
        }

        #endregion

        #region Fields

        private ObservableCollection<ProjectItemViewModel> _projects;
        private string _searchText;

        private SortBy _sortby;

        #endregion

        #region Properties

        /// <summary>
        /// An empty search returns the live _projects collection. Otherwise each read builds a new
        /// filtered copy, matched by lower-casing both name and search text.
        /// </summary>
        public ObservableCollection<ProjectItemViewModel> Projects
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText))
                {
                    return _projects;
                }

                return new ObservableCollection<ProjectItemViewModel>(
                    _projects.Where(x => x.Name.ToLower().Contains(SearchText.ToLower())));
            }
            private set { _projects = value; }
        }

        /// <summary>
        /// Visible during a search, or when more than 10 projects are listed.
        /// </summary>
        public bool ShowSearchBar => !string.IsNullOrEmpty(SearchText) || (Projects != null && Projects.Count > 10);

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                // The filtered list is rebuilt by the Projects getter once bindings re-read it.
                RaisePropertyChanged(() => Projects);
            }
        }

        public string SortIcon => _sortby == SortBy.Name ? "orderedbyname.png" : "orderedbytime.png";

        public ICommand ProjectsSorting => new Command(Sort);

        #endregion

        #region Methods

        /// <summary>
        /// Toggles first and then sorts, so starting from Time the first tap orders by name and the
        /// second by CreationDate.
        /// </summary>
        private void Sort()
        {
            ToggleSortCriteria();

            switch (_sortby)
            {
                case SortBy.Name:
                    Core.Utils.Utils.Sort(_projects, p => p.Name, false);
                    break;
                case SortBy.Time:
                    Core.Utils.Utils.Sort(_projects, p => p.Project.CreationDate, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(() => Projects);
            RaisePropertyChanged(() => SortIcon);
        }

        private void ToggleSortCriteria()
        {
            _sortby = _sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
        }

        public override void Start()
        {
            base.Start();

            // Discards the constructor's collection, so restarting never duplicates rows.
            Projects = new ObservableCollection<ProjectItemViewModel>();

            foreach (Project proj in ClassParameter.Projects)
            {
                ProjectItemViewModel projVm = new ProjectItemViewModel(proj, SelectItemAction, null);

                _projects.Add(projVm);

                if (ClassParameter.SelectedProjects.Contains(proj.Id))
                {
                    projVm.SetSelected(true);
                }
            }
        }

        #endregion

        #region View Model Parameter

        public Parameter ClassParameter => (Parameter)base.ClassParameter;

        #endregion

        #region Events Handler

        /// <summary>
        /// Ticking a row stores its id once, and unticking removes it. When single selection is set
        /// and an id is already stored, ticking project 5 unticks the other ticked rows and clears
        /// the list, so it ends as [5].
        /// </summary>
        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            Debug.Assert(ClassParameter.SelectedProjects != null, "Need to provide SelectedProjects");

            List<int> selItems = ClassParameter.SelectedProjects;
            ProjectItemViewModel projVm = (ProjectItemViewModel)listItemViewModel;
            int projectId = projVm.Project.Id;

            if (projVm.IsSelected)
            {
                if (!ClassParameter.AllowMultipleSelection && selItems.Count > 0)
                {
                    // Walks the full _projects list, so ticked rows outside the current search are
                    // cleared as well.
                    foreach (ProjectItemViewModel otherProjVm in _projects.Where(x => x.IsSelected))
                    {
                        if (projVm != otherProjVm)
                        {
                            otherProjVm.SetSelected(false);
                        }
                    }

                    selItems.Clear();
                }

                if (!selItems.Contains(projectId))
                {
                    selItems.Add(projectId);
                }
            }
            else
            {
                selItems.Remove(projectId);
            }
        }

        #endregion

        #region Commands

        public ICommand OkCommand => new Command(OnOk);

        #endregion

        #region Commands Handler

        private void OnOk()
        {
            // Closing happens before the callback runs.
            Cancel();
            ClassParameter?.OnOk.Invoke();
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Holds the input projects, the shared selection list and the OK callback. Multiple
        /// selection defaults to true but can be set to false by the caller.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                : base(isModal)
            {
                Projects = new List<Project>();
                SelectedProjects = new List<int>();
                AllowMultipleSelection = true;
            }

            #region Properties

            public List<Project> Projects { get; set; }

            public List<int> SelectedProjects { get; set; }

            public Action OnOk { get; set; }

            public bool AllowMultipleSelection { get; set; }

            /// <summary>
            /// True whenever the two counts match, for example 4 projects and 4 stored ids.
            /// </summary>
            public bool IsAllSelected => Projects.Count == SelectedProjects.Count;

            #endregion
        }

        private enum SortBy
        {
            Name,
            Time
        }

        #endregion
    }
}
