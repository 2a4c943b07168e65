/*
 * Wraps a Project as a list item. It passes the list's select and click handlers to the base class
 * and reads the name and description straight from the project.
 */
using System;
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class ProjectItemViewModel : ListItemViewModel
    {
        #region Constructors

        public ProjectItemViewModel(Project project, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            Project = project;
            ItemIconSource = "group.png";
        }

        #endregion
        #region Properties

        /// <summary>
        /// The setters write through to the Project, so edits change the model object itself.
        /// </summary>
        public override string Name
        {
            get { return Project.Name; }
            set { Project.Name = value; }
        }

        public override string Description
        {
            get { return Project.Description; }
            set { Project.Description = value; }
        }

        /// <summary>
        /// Formatted as a short date using the current culture's "d" pattern.
        /// </summary>
        public string Date => Project.CreationDate.ToString("d");

        public Project Project { get; }

        #endregion
    }
}
