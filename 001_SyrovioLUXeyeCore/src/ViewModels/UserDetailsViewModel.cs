/*
 * Edits the stored user's name and company. Each setter validates its value against the
 * data-annotation attributes, keeps failures in ValidationResults, and then refreshes the validity
 * flags and the save command's can-execute state. Start loads the saved user as the baseline for
 * HasChanges. Save persists both fields and raises a profile-changed event, and Cleanup clears the
 * edits so the next Start reloads them from storage.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Settings.Abstractions;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Syrovio.LUXeye.Core.Events;
using Prism.Events;
using Syrovio.LUXeye.Core.Utils;
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(AppType.User)]
    public class UserDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Both fields reject more than 16 characters, so a 17-character name fails StringLength.
        /// </summary>
        private const int MaxAcceptableLength = 16;
        
        private readonly Command _saveCommand;
        private readonly ISettings _settings;
        private readonly IUserDialogs _userDialogs;
        private readonly IUserService _userService;
        private readonly IEventAggregator _eventAggregator;

        public ICollection<ValidationResult> ValidationResults { get; } = new ObservableCollection<ValidationResult>();

        public UserDetailsViewModel(ISettings settings, IUserDialogs userDialogs, IUserService userService, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _saveCommand = new Command(Save, CanSave);
            _userService = userService;
            _userDialogs = userDialogs;
            _settings = settings;
            Title = AppResources.User;
        }

        private string _name;

        /// <summary>
        /// Required also fails on null, empty or whitespace-only text, because AllowEmptyStrings is
        /// left false.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "RequiredAttribute_ValidationError")]
        [StringLength(MaxAcceptableLength, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "StringLengthAttribute_ValidationError")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;

                // Validation runs before the notifications so that IsNameValid and
                // IsSaveButtonVisible read the new results.
                this.TryValidateProperty(nameof(Name), Name);
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsNameValid));
                RaisePropertyChanged(nameof(IsSaveButtonVisible));
                _saveCommand.ChangeCanExecute();
            }
        }

        public bool IsNameValid => IsPropertyValid(nameof(Name));
        public bool IsCompanyValid => IsPropertyValid(nameof(Company));

        public string NameDescription => string.Format(AppResources.RequiredAttribute_ValidationError,AppResources.Name);
        public string CompanyDescription => string.Format(AppResources.RequiredAttribute_ValidationError, AppResources.Company);

        private string _company;

        [Required(ErrorMessageResourceType = typeof (AppResources), ErrorMessageResourceName = "RequiredAttribute_ValidationError")]
        [StringLength(MaxAcceptableLength, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = "StringLengthAttribute_ValidationError")]
        public string Company
        {
            get { return _company; }
            set
            {
                _company = value;

                this.TryValidateProperty(nameof(Company), Company);
                RaisePropertyChanged(nameof(Company));
                RaisePropertyChanged(nameof(IsCompanyValid));
                RaisePropertyChanged(nameof(IsSaveButtonVisible));
                _saveCommand.ChangeCanExecute();
            }
        }
        
        /// <summary>
        /// Replaces this property's old results instead of adding to them. Entries whose first
        /// member name matches are removed, then Validator appends any new failures to
        /// ValidationResults. Returns true when the value passed all attributes.
        /// </summary>
        private bool TryValidateProperty<T>(string propertyName, T propertyValue)
        {
            // Remove any errors from the collection for this property.
            foreach (var vr in ValidationResults.Where(vr => vr.MemberNames.First().Equals(propertyName)).ToList())
                ValidationResults.Remove(vr);

            // Validate the property.
            ValidationContext vc = new ValidationContext(this) { MemberName = propertyName };
            var validationResult = Validator.TryValidateProperty(propertyValue, vc, ValidationResults);

            RaisePropertyChanged(nameof(HasValidationErrors));
            return validationResult;
        }

        /// <summary>
        /// A property counts as valid when no stored result names it first, so a property never
        /// validated counts as valid.
        /// </summary>
        private bool IsPropertyValid(string propertyName)
        {
            return !ValidationResults.Any(vr => vr.MemberNames.First().Equals(propertyName));
        }

        public bool HasValidationErrors => ValidationResults.Any();

        /// <summary>
        /// Compares against the values loaded in Start or last saved; setting Name back to its
        /// initial value clears the change.
        /// </summary>
        public bool HasChanges { get { return InitCompany != Company || InitName != Name; } }

        public string InitName { get; private set; }
        public string InitCompany { get; private set; }

        public bool IsSaveButtonVisible
        {
            get { return HasChanges && CanSave(); }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        private void Save()
        {
            // Invalid input returns before anything is saved.
            if (!CanSave())
                return;

            if (IsNameValid && IsCompanyValid)
            {
                SaveUserDetails();
                // Records in settings that the user has registered.
                _settings.AddOrUpdateValue("IsUserRegistered", true);
                // A modal screen closes through Cancel, any other screen through Close.
                if (IsModal)
                    Cancel();
                else 
                    Close();
            }
            else
            {
                _userDialogs.ShowError(AppResources.MandatoryFieldsError, 3000);
            }
        }

        private bool CanSave()
        {
            return IsNameValid && IsCompanyValid;
        }

        /// <summary>
        /// False when no parameter was passed.
        /// </summary>
        public bool IsModal => ClassParameter != null && ClassParameter.IsModal;

        private void SaveUserDetails()
        {
            var user = new Models.App.User
            {
                Name = Name,
                Company = Company
            };
            _userService.SaveUser(user);
            // The baseline moves to the saved values only when Track.TryToIdentify returns true;
            // otherwise HasChanges stays true after saving. The profile-changed event is published
            // either way.
            if (Track.TryToIdentify())
            {
                InitName = Name;
                InitCompany = Company;
                RaiseAllPropertiesChanged();
            }
            _eventAggregator.GetEvent<UserProfileChangedEvent>().Publish();
        }

        public override void Start()
        {
            base.Start();
            var user = _userService.GetUser();
            InitCompany = user.Company;
            InitName = user.Name;
            // Values already set are kept, but after Cleanup both are null, so they reload from
            // the stored user. Assigning through the setters also validates them, so an empty
            // stored name is flagged at once.
            Company = Company ?? InitCompany;
            Name = Name ?? InitName;
        }

        public override Task Cleanup()
        {
            // Clearing the backing fields directly skips validation, and emptying
            // ValidationResults makes both fields count as valid until the next Start.
            _name = null;
            _company = null;
            ValidationResults.Clear();
            RaiseAllPropertiesChanged();
            return base.Cleanup();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }
        }
    }
}
