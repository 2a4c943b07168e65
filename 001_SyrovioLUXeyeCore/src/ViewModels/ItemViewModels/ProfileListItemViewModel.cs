/*
 * A bindable list entry for a configuration profile. Its name and description default to empty
 * strings and cannot change after construction. Only IsSelected raises a change notification, so a
 * change to IsPreset does not reach the view by itself.
 */
using MvvmCross.Core.ViewModels;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.ViewModels.ItemViewModels
{
    public class ProfileListItemViewModel : MvxNotifyPropertyChanged
    {
        public ProfileListItemViewModel(Configuration configuration, string name = "", string description = "")
        {
            Name = name;
            Description = description;
            Configuration = configuration;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public Configuration Configuration { get; private set; }

        private bool _isSelected;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsPreset { get; set; }
    }
}
