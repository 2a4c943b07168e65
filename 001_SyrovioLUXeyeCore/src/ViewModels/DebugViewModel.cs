/*
 * Backs a debug screen of developer tools: opening other screens, composing a support email,
 * tracing stored commissionings, clearing a controller's cached passwords, and database utilities
 * chosen from an action sheet that clear the stores or seed them with dummy projects, devices and
 * commissionings. Most commands are built on first read and kept in backing fields; the
 * cached-password command is rebuilt on every read. Database work runs under a progress dialog,
 * and its outcome is shown as a success or error toast. Time and Percent are reset to fixed values
 * whenever the screen resumes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using MvvmCross.Plugins.Email;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using MvvmCross.Platform.IoC;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.ViewModels
{
	[Permission(AppType.User)]
	public class DebugViewModel : ConnectionBaseViewModel
	{
            private readonly ICommissioningDataStore _commissioningDataStore;
            private readonly IUserDialogs _userDialogs;

            private TimeSpan _time;
            private int _percent;

            private ICommand _ivoCommand;
            private ICommand _eugenCommand;
            private ICommand _networkPageCommand;
            private ICommand _emailCommand;
            private ICommand _seadCommand;
            private ICommand _databaseCommand;

            public DebugViewModel(
                ICommissioningDataStore commissioningDataStore,
                IUserDialogs userDialogs
            )
            {
                _commissioningDataStore = commissioningDataStore;
                _userDialogs = userDialogs;

                Title = AppResources.Debug;
            }

            public string Text => "Hello MvvmCross & Xamarin Forms!";

            public ObservableCollection<object> StepItems { get; private set; }

            public object CurrentStep { get; private set; }

            public string EditorText => " sagdahgd sajd hjask hasjhd ja \n multiline \n other line \n new lisne now word wrapping is maybe needed";

            /// <summary>
            /// Built on first read and cached in the field, so every binding gets the same command
            /// instance.
            /// </summary>
            public ICommand IvoCommand =>
			    _ivoCommand ?? (_ivoCommand = new Command(() => this.ShowViewModel<DevicePasswordViewModel>(null)));

		    public ICommand EugenCommand =>
				_eugenCommand ?? (_eugenCommand = new Command(() => this.ShowViewModel<CurrentConfigurationViewModel>(null)));

            public ICommand NetworkPageCommand => _networkPageCommand ?? (_networkPageCommand = new Command(Execute));

        private void Execute()
        {
            NetworkViewModel.Parameter parameters = new NetworkViewModel.Parameter(true);
            this.ShowViewModel<NetworkViewModel>(parameters);
        }

        public ICommand EmailCommand =>
            _emailCommand ?? (_emailCommand = new Command(() =>
            {
                // Resolved from the IoC container each time the command runs, not at construction.
                var emailTask = Mvx.Resolve<IMvxComposeEmailTask>();
                // The last true marks the body as HTML, so "&lt;" shows as "<".
                emailTask.ComposeEmail("support@vendor.example", String.Empty, "LUXeye Support", "<b>I &lt;3 LUXi</b>", true, "Send support email");
            }));

            public ICommand SeadCommand =>
                _seadCommand ?? (_seadCommand = new Command(SeadAction));

            /// <summary>
            /// The trace is written as one block once all records are loaded; an empty store traces
            /// an empty string.
            /// </summary>
            private async void SeadAction()
            {
                var allComm = await _commissioningDataStore.LoadAllAsync();
                var sb = new StringBuilder();
                foreach (var comm in allComm)
                {
                    sb.AppendLine($"Id: '{comm.Id.ToString()}' - {comm.DeviceName} {comm.DeviceId} {comm.LastModified}");
                }

                Mvx.Trace(sb.ToString());
            }

        /// <summary>
        /// A new Command is built on every read. It removes both keys for the active controller:
        /// for Id 7 that is "user-7" and "admin-7". With no active controller it does nothing.
        /// </summary>
        public ICommand ClearCachedPasswordCommand
        {
            get
            {
                return new Command(() =>
                {
                    ILuxEyeController controller = ActiveController;
                    if(controller != null)
                    {
                        var settings = Mvx.Resolve<ISettings>();
                        settings.Remove("user-" + controller.Id);
                        settings.Remove("admin-" + controller.Id);
                    }
                });
            }
        }

        /// <summary>
        /// These strings are both the action sheet button labels and the switch case labels, so
        /// renaming one renames the other.
        /// </summary>
        private const string ClearAllKey = "Clear All";
            private const string Add10DevicesKey = "Add devices(12) & project(10)";
            private const string Add1015CommissioningsKey = "Add 10-15 comms/device";
            public ICommand DatabaseCommand =>
                _databaseCommand ?? (_databaseCommand = new Command(DatabaseAction));

            private async void DatabaseAction()
            {
                // ClearAllKey is passed as the destructive button and the other two as normal
                // buttons. The chosen label comes back, and "Cancel" matches no case, so no store
                // operation runs.
                var action = await _userDialogs.ActionSheetAsync("Database utils", "Cancel", ClearAllKey, CancellationToken.None, new [] {Add10DevicesKey, Add1015CommissioningsKey});

                try
                {
                    // Disposing the dialog when the using block ends closes it before the toast.
                    // An exception also disposes it before the catch shows the error.
                    using (_userDialogs.Progress(new ProgressDialogConfig
                    {
                        Title = "DB operation in progress...",
                        AutoShow = true,
                        IsDeterministic = false
                    }))
                    {
                        switch (action)
                        {
                            case ClearAllKey:
                                await ClearDataBaseAsync();
                                break;
                            case Add10DevicesKey:
                                await Add10DevicesAsync();
                                break;
                            case Add1015CommissioningsKey:
                                await Add1015CommissioningsAsync();
                                break;
                        }
                    }

                    await Task.Delay(10);

                    // The toast text is the chosen label, shown for 2000 ms.
                    _userDialogs.ShowSuccess(action, 2000);
                }
                catch (Exception e)
                {
                    _userDialogs.ShowError(e.Message, 2000);
                    Mvx.Trace(e.Message);
                }
            }

            /// <summary>
            /// The stores are emptied one after another. A failure stops the rest, leaving earlier
            /// stores already cleared.
            /// </summary>
            private async Task ClearDataBaseAsync()
            {
		await Mvx.Resolve<ICommissioningDataStore>().RemoveAllAsync();
		await Mvx.Resolve<ICurrentCommissioningDataStore>().RemoveAllAsync();
		await Mvx.Resolve<IKnownDeviceDataStore>().RemoveAllAsync();
		await Mvx.Resolve<IProjectDataStore>().RemoveAllAsync();
		await Mvx.Resolve<IConfigurationDataStore>().RemoveAllAsync();
            }

            /// <summary>
            /// The project is inserted first so that it exists when it is later updated. Twelve
            /// devices are saved, and only the first ten are attached, so two stay unassigned.
            /// </summary>
            private async Task Add10DevicesAsync()
            {
                var random = new Random();
                var project = new Project
                {
                    Name = $"Project {random.Next()}",
                    Description = $"Description of project {random.Next()} some other words {random.Next()}{Environment.NewLine} lorem ipsum {random.Next()}",
                    CreationDate = DateTime.Now,
                    Latitude = random.NextDouble(),
                    Longitude = random.NextDouble()
                };

                await Mvx.Resolve<IProjectDataStore>().InsertAsync(project);

                var devices = new List<DeviceInfo>();
                for (var i = 0; i < 12; i++)
                {
                    var device = CreateDummyDeviceInfo();
			        devices.Add(device);
			        await Mvx.Resolve<IKnownDeviceDataStore>().SaveOrUpdateAsync(device);
                }

                project.Devices = devices.Take(10).ToList();
                await Mvx.Resolve<IProjectDataStore>().UpdateAsync(project);
            }

            private DeviceInfo CreateDummyDeviceInfo()
            {
                // Names of the assembly's creatable types give variety to device names.
                // random.Next(n - 1) returns 0 to n-2. The name is cut to 15 characters: "Device "
                // takes 7, leaving 8 for the type name.
                var allClasses = GetType().GetTypeInfo().Assembly.CreatableTypes().Select(type => type.Name).ToArray();
                var random = new Random();
                return new DeviceInfo
                {
                    Id = Guid.NewGuid(),
                    Name =  new string($"Device {allClasses[random.Next(allClasses.Length - 1)]}"
                        .ToCharArray()
                        .Take(15)
                        .ToArray()),
                    Description = $"Description of device {random.Next(1000)} some other words {random.Next(1000)}{Environment.NewLine} lorem ipsum {random.Next(1000)}",
                    AdminPassword = $"admin{random.Next(1000)}",
                    Type = (random.Next() % 2 == 0) ? EsmxType.Dali : EsmxType.Switch,
                    LastAccess = DateTime.Now.AddDays(random.Next(-7, 0))
                };
            }

            private async Task Add1015CommissioningsAsync()
            {
                var random = new Random();
                // random.Next(5) returns 0 to 4, so 10 to 14 commissionings are generated.
                await DatabaseUtils.GenerateCommissionings(10 + random.Next(5));
            }

            public TimeSpan Time
        {
            get { return _time; }
            set
            {
                // The change is raised on every set, even when the value is unchanged.
                _time = value;
                RaisePropertyChanged(nameof(Time));
            }
        }

        public int Percent
        {
            get { return _percent; }
            set
            {
                _percent = value;
                RaisePropertyChanged(nameof(Percent));
            }
        }

        public override void Resumed()
        {
            base.Resumed();
            // TimeSpan(days, hours, minutes, seconds): this is 11 minutes 11 seconds.
            Time = new TimeSpan(0, 0, 11, 11);
            Percent = 11;
        }
	}
}
