/*
 * Lists the notification strings handed over in its Parameter and shows a fallback text when the
 * list is empty.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    using global::Syrovio.LUXeye.Core.Resources;
    using System.Collections.Generic;

    internal class NotificationInfoViewModel : ConnectionBaseViewModel
    {
        #region Constructor
        public NotificationInfoViewModel()
        {
            Title = AppResources.DeviceStatus;
        }
        #endregion

        #region Properties

        public List<string> NotificationList
        {
            // The cast is repeated on every read, so ClassParameter must be a Parameter carrying a
            // non-null list.
            get { return (ClassParameter as Parameter).NotificationList; }
        }

        public string NoItemsAvailableText
        {
            get { return AppResources.NoErrorAndNotificationsPresent; }
        }

        public bool NoItemsAvailable
        {
            // An empty list makes this true, which selects NoItemsAvailableText for display.
            get { return NotificationList.Count == 0; }
        }

        #endregion

        #region ViewModelsParameters
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public List<string> NotificationList { get; set; }
        }
        #endregion
    }
}
