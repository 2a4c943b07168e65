namespace Syrovio.LUXeye.Core.ViewModels
{
    using System.Windows.Input;
    using MvvmCross.Core.ViewModels;
    using System;
    using Contracts;
    using Xamarin.Forms;
    using Resources;

    /// <summary>
    /// The base view model for step process based on MvvmCross <see cref="MvxNotifyPropertyChanged"/>.
    /// </summary>
    /// <seealso cref="MvvmCross.Core.ViewModels.MvxNotifyPropertyChanged" />
    public abstract class BaseStepViewModel : MvxNotifyPropertyChanged
    {
        private readonly ILocalizationService _localizationService;

        private bool _isBusy;

        private bool _showSkipButton;

        private string _descriptionMessage;

        private string _title;

        private ICommand _skipStepCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStepViewModel"/> class.
        /// </summary>
        /// <param name="localizationService">
        /// (Injected) <see cref="ILocalizationService"/>.
        /// </param>
        protected BaseStepViewModel(ILocalizationService localizationService)
        {
            this._localizationService = localizationService;
            this.Skipped = false;
        }

        /// <summary>
        /// Gets or sets the when complete action.
        /// </summary>
        /// <value>
        /// The when complete action.
        /// </value>
        public Action<BaseStepViewModel> WhenCompleteAction { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsBusy
        {
            get
            {
                return this._isBusy;
            }

            // Setting IsBusy does not re-query SkipStepCommand's CanExecute. A bound button picks
            // up the new state only when ChangeCanExecute is called on the command.
            set
            {
                this._isBusy = value;
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        /// <summary>
        /// Gets a title of process.
        /// </summary>
        /// <value>
        /// The title of process.
        /// </value>
        public string Title
        {
            get
            {
                return this._title;
            }

            protected set
            {
                this._title = value;
                this.RaisePropertyChanged(() => this.Title);
            }
        }

        /// <summary>
        /// Gets or sets description message.
        /// </summary>
        public string DescriptionMessage
        {
            get
            {
                return this._descriptionMessage;
            }

            set
            {
                this._descriptionMessage = value;
                this.RaisePropertyChanged(() => this.DescriptionMessage);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is skipped.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is skipped; otherwise, <c>false</c>.
        /// </value>
        public bool Skipped { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether [show skip button].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show skip button]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSkipButton
        {
            get
            {
                return this._showSkipButton;
            }

            protected set
            {
                this._showSkipButton = value;
                this.RaisePropertyChanged(() => this.ShowSkipButton);
            }
        }

        /// <summary>
        /// Gets the skip step command [to skip previous and next step].
        /// </summary>
        public ICommand SkipStepCommand
        {
            get
            {
                // Skipping is offered only while the step is busy, as CanExecuteSkipStepCommand
                // returns IsBusy.
                return this._skipStepCommand ?? (this._skipStepCommand = new Command(this.TerminateStep, this.CanExecuteSkipStepCommand));
            }
        }

        private bool CanExecuteSkipStepCommand()
        {
            return this.IsBusy;
        }

        /// <summary>
        /// Terminates the step => call action completion.
        /// </summary>
        protected void TerminateStep()
        {
            // The step passes itself so one handler can serve several steps. With no handler, or
            // after OnCleanUp, this does nothing.
            this.WhenCompleteAction?.Invoke(this);
        }

        /// <summary>
        /// To Clean up resources.
        /// </summary>
        public virtual void OnCleanUp()
        {
            // Dropping the callback releases the owner's reference and makes any later
            // TerminateStep a no-op.
            this.WhenCompleteAction = null;
        }

        /// <summary>
        /// Gets the HTML.
        /// </summary>
        /// <returns></returns>
        public string GetHtml()
        {
            // A null Title or DescriptionMessage becomes an empty element. For example, Title
            // "Scan" and DescriptionMessage "Done" give <h2>Scan</h2><p>Done</p>.
            return string.Format("<h2>{0}</h2><p>{1}</p>", Title, DescriptionMessage);
        }
    }
}
