/*
 * A list item that toggles whether one device error is reported. IsEnabled is the inverse of the
 * service's muted flag and keeps no state of its own, so the getter always reflects the service.
 */
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using MvvmCross.Platform;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class NotificationFilterViewModel : ListItemViewModel
    {
        private readonly IDeviceErrorService _deviceErrorService;

        public NotificationFilterViewModel(ErrorIndex error, string name, IDeviceErrorService deviceErrorService)
            : base(null)
        {
            Name = name;
            Error = error;_deviceErrorService = deviceErrorService;
        }

        public bool IsEnabled
        {
            get { return !_deviceErrorService.IsErrorMuted(Error); }
            set
            {
                try
                {
                    // Example: setting IsEnabled to false gives isSet = true. If the error is not
                    // yet muted, MuteErrorAsync(Error, true) starts without being awaited and the
                    // change is raised at once.
                    var isSet = !value;
                    if (_deviceErrorService.IsErrorMuted(Error) != isSet)
                    {
                        _deviceErrorService.MuteErrorAsync(Error, isSet);
                        RaisePropertyChanged(() => IsEnabled);
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception message is traced and also reported as a warning.
                    Mvx.Trace(ex.Message);
                    Track.TrackWarning(ex, nameof(NotificationFilterViewModel), nameof(_deviceErrorService.MuteErrorAsync));
                }
            }
        }

        public ErrorIndex Error { get; }
    }
}
