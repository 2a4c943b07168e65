namespace Syrovio.LUXeye.Core.ViewModels
{
	using System;
	using System.Windows.Input;
	using Acr.UserDialogs;
	using MvvmCross.Core.ViewModels;
	using global::Syrovio.LUXeye.Core.Contracts;
	using global::Syrovio.LUXeye.Core.Resources;
	using global::Syrovio.LUXeye.Core.Utils;
	using Xamarin.Forms;

	/// <summary>
	/// Stand alone back up  View Model
	/// </summary>
	public class BackUpViewModel : ConnectionBaseViewModel
    {
		/// <summary>
		/// The start back up command.
		/// </summary>
		private ICommand _startBackUpCommand;

		private readonly IUserDialogs _userDialogs;

		private readonly IShareService _shareService;

		private string _fileName;

		private bool _isEncryptActive;

		private string _password;

		private bool _isPasswordShown;

		#region properties

		/// <summary>
		/// Gets or sets the name of the backup file.
		/// </summary>
		/// <value>
		/// The name of the file.
		/// </value>
		public string FileName
        {
            get
            {
                return this._fileName;
            }
            set
            {
                if (value == this._fileName)
                {
                    return; 
                }

                // The stored value is whatever the normalizer returns from the old and new names,
                // so reading FileName may not give back the exact string assigned. IsFileNameValid
                // is raised too because it is derived from FileName.
                this._fileName = Utils.NormalizeFileNameString(this._fileName, value);
                this.RaisePropertyChanged(() => this.FileName);
                this.RaisePropertyChanged(() => this.IsFileNameValid);
            }
        }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>
		/// The password.
		/// </value>
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                // A value longer than 16 characters is ignored and the previous password is kept.
                // Assigning null while a password is set throws a NullReferenceException on
                // Length.
                if (value == this._password || value.Length > 16)
                {
                    return;
                }

                this._password = value;
                this.RaisePropertyChanged(() => this.Password);
                this.RaisePropertyChanged(() => this.IsPasswordValid);
            }
        }

        /// <summary>
        /// Is file name valid. 
        /// </summary>
        public bool IsFileNameValid => this.FileName.Length > 0;

        /// <summary>
        /// Is password valid. 
        /// </summary>
        public bool IsPasswordValid => this.Password.Length > 0;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is password shown.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is password shown; otherwise, <c>false</c>.
		/// </value>
        public bool IsPasswordShown
        {
            get
            {
                return this._isPasswordShown;
            }

            set
            {
                this._isPasswordShown = value;
                this.RaisePropertyChanged(() => this.IsPasswordShown);
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is encrypt active.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is encrypt active; otherwise, <c>false</c>.
		/// </value>
        public bool IsEncryptActive
        {
            get
            {
                return this._isEncryptActive;
            }
            set
            {
                this._isEncryptActive = value;
                this.RaisePropertyChanged(() => this.IsEncryptActive);
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Syrovio.LUXeye.Core.ViewModels.BackUpViewModel"/> class.
        /// </summary>
        public BackUpViewModel(IUserDialogs userDialogs, IShareService shareService)
        {
            // Seeded before the FileName assignment below so the normalizer is given an empty old
            // name rather than null.
            this._fileName = string.Empty;

            this._userDialogs = userDialogs;
            this._shareService = shareService;

            this.Title = AppResources.DataBaseBackup;
            // Assigned through the setter so the date-stamped default, Backup_ followed by
            // yyyy-MM-dd, is also normalized and raises change notifications.
            this.FileName = $"Backup_{System.DateTime.Now:yyyy-MM-dd}";
            // Password must be non-null before IsPasswordValid reads its Length. An empty string
            // passes the 16-character limit.
            this.Password = string.Empty;
        }

		/// <summary>
		/// Gets the command that starts the back up.
		/// </summary>
		public virtual ICommand StartBackUpCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always see the same command
                // instance.
                return this._startBackUpCommand ?? (this._startBackUpCommand = new Command(this.BackUpAsync));
            }
        }

		/// <summary>
		/// Backups the asynchronous.
		/// </summary>
		private async void BackUpAsync()
        {
            // BackUpAsync is async void, and Command does not await it. Any exception has to be
            // caught here, or it escapes to the caller's synchronization context.
            try
            {
                // An invalid name returns silently before the loader is shown, so there is nothing
                // to hide.
                if (!this.IsFileNameValid)
                {
                    return;
                }

                // A password is required only when encryption is on.
                if (this.IsEncryptActive && !this.IsPasswordValid)
                {
                    return;
                }

                //Loader: Show partially visible black mask while backing up
                this._userDialogs.ShowLoading(AppResources.PleaseWait);

                await this._shareService.ShareDbAsync(this.FileName, this.IsEncryptActive ? this.Password : null);

                //Loader: Actual finish of Loader
                this._userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                // The loader may still be showing when sharing fails, so it is hidden before the
                // error appears for 2000 ms.
                Track.TrackWarning(ex, this.GetType().Name, nameof(this.BackUpAsync));
                this._userDialogs.HideLoading();
                this._userDialogs.ShowError(ex.Message, 2000);
            }
        }
    }
}
