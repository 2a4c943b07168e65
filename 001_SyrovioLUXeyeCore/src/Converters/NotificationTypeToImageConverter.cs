/*
 * Picks the image file name shown beside a notification from its type. Device errors, presentation
 * mode and PIR test mode each have their own image, and any other type gets the update image.
 * Conversion runs one way only.
 */
using System;
using System.Globalization;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Converters
{
    /// <summary>
    /// Notification type to the image file name shown beside the notification.
    /// </summary>
    public class NotificationTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((NotificationType)value)
            {
                case NotificationType.DeviceError:
                    return "error.png";
                case NotificationType.PresentationMode:
                    return "presentation.png";
                case NotificationType.PirTestMode:
                    return "motiondetection.png";
                // Every type not matched above gets the update image, not only update
                // notifications.
                default:
                    return "update.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
