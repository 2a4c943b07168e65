/*
 * Shows and cancels ongoing status-bar notifications through NotificationManagerCompat. Tapping a
 * notification starts MainActivity through a launcher-style intent. Notifications are keyed by id:
 * showing one with an id already on screen replaces it, and Cancel removes it.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid.Services
{
	public class LocalNotificationsImplementation : ILocalNotifications
	{
		/// <summary>
		/// Set from outside this class; while it is 0, no small icon is applied.
		/// </summary>
		public static int NotificationIconId { get; set; }

		public void Show(string title, string body, int id = 0)
		{
			NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context);
			builder.SetContentTitle(title)
				  .SetContentText(body)
				  .SetOngoing(true);

		    if (NotificationIconId != 0)
		    {
		        builder.SetSmallIcon(NotificationIconId);
		    }

			Intent resultIntent = new Intent(Application.Context, typeof(MainActivity));
			// The main action and launcher category make the tap look like a start of MainActivity
			// from the launcher.
			resultIntent.SetAction(Intent.ActionMain);
			resultIntent.AddCategory(Intent.CategoryLauncher);
			// Request code 0 with UpdateCurrent makes every notification share one PendingIntent,
			// which each call refreshes.
			PendingIntent resultPendingIntent = PendingIntent.GetActivity(Application.Context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);
			builder.SetContentIntent(resultPendingIntent);

			NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Application.Context);
			Notification notification = builder.Build();
			notification.Flags = NotificationFlags.OngoingEvent;
			notificationManager.Notify(id, builder.Build());
		}

		public void Cancel(int id)
		{
			NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Application.Context);
			notificationManager.Cancel(id);
		}
	}
}
