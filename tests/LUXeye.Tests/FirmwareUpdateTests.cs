using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Demo.Devices;
using Syrovio.LUXeye.Core.Demo.Services;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.HomeTabViewModels;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    /// <summary>
    /// The firmware update offered on the Notifications tab, through the update page, with
    /// an online "Hall" (LUXeye D) whose firmware topic answers as a device does.
    /// </summary>
    public class FirmwareUpdateTests : IDisposable
    {
        private static readonly byte[] Image = Embedded("esmd_2.3.0.bin");
        private static SimulatedRadio _radio;
        private static Plugin.BLE.Abstractions.Contracts.IDevice _hall;

        // The simulated device answers at once; a real one needs its 200 ms before a read.
        public FirmwareUpdateTests() => GenericCharacteristicHandler<PcsParameter>.DelayTimeBeforeRead = 10;

        public void Dispose() => GenericCharacteristicHandler<PcsParameter>.DelayTimeBeforeRead = 200;

        // On 2.2.5 the item offers 2.3.0; Start sends the 129 blocks with progress, the
        // status CRC16 holds, the perform-update command follows and the success text shows.
        [Fact]
        public void NotificationOffersTheNewFirmwareAndStartSendsItBlockByBlock()
        {
            var device = Connect(new Version(2, 2, 5));

            var item = FirmwareItem();
            Assert.Equal(AppResources.NewFirmWareAvailable, item.Name);
            Assert.Contains("2.3.0", item.Description);
            item.OnResolveCommand.Execute(null);
            AppHarness.Idle();
            Assert.Contains("2.2.5", Texts());
            Assert.Contains("2.3.0", Texts());

            var progress = Watch();
            Press(AppResources.StartUpdate);
            Until(() => Texts().Contains(AppResources.FirmwareTransmissionSuccessful));

            Assert.Contains(string.Format("{0:F}%", 100d / 129), progress);
            Assert.Contains(string.Format("{0:F}%", 100d), progress);
            Assert.Equal(Image, device.Received);
            Assert.True(device.Storage.ContainsKey(0x0803));
        }

        // Part of another image (CRC16 differs) is offered as paused, but sending starts again at
        // page 0; cut offline in page 1, the transfer resumes on reconnect after page 0.
        [Fact]
        public void CutTransferResumesOnReconnectAndAMismatchStartsAgain()
        {
            var other = new byte[16];
            BitConverter.GetBytes(Image.Length).CopyTo(other, 0);
            other[6] = 2; other[7] = 3; other[11] = 1;
            var device = Connect(new Version(2, 2, 5), other);
            var cut = false;
            device.Answer = (page, block) =>
            {
                if (page == 0 || cut)
                    return true;
                cut = true;
                MainLoop.Post(() => _radio.LoseConnection(_hall));
                return null;
            };

            var item = FirmwareItem();
            Assert.Equal(AppResources.ResumeFwUpdate, item.Name);
            Assert.Contains(50f.ToString("F"), item.Description);
            item.OnResolveCommand.Execute(null);
            Until(() => AppHarness.Screen.Contains("SearchingDeviceView"));

            Until(() => Texts().Contains(AppResources.FirmwareTransmissionSuccessful));
            Assert.Equal(128, device.Taken[0]);
            Assert.Equal(Image, device.Received);
        }

        // Stop while the device holds back a block of page 1; Start resumes at page 1, where a block
        // error makes the app send the block again, and a received file whose CRC16 fails ends in
        // the transmission error without the perform-update command.
        [Fact]
        public void StopCancelsABlockErrorIsSentAgainAndABadStatusFails()
        {
            var device = Connect(new Version(2, 2, 5));
            var answers = new Queue<bool?>(new bool?[] { null, false });
            var asked = 0;
            device.Answer = (page, block) =>
            {
                if (page == 0)
                    return true;
                asked++;
                if (answers.Count > 0)
                    return answers.Dequeue();
                device.Received[0] ^= 0xFF;
                return true;
            };
            FirmwareItem().OnResolveCommand.Execute(null);
            AppHarness.Idle();
            Press(AppResources.StartUpdate);
            Until(() => asked == 1);

            Press(AppResources.StopUpdating);
            Until(() => Texts().Contains(string.Format(AppResources.FirmWareResumeStatus, 50f.ToString("F"))));
            Assert.False(Mvx.Resolve<IImprovedFirmwareUpdateService>().IsUpdating);
            Press(AppResources.StartUpdate);
            Until(() => Texts().Contains(AppResources.FwTransmissionError));

            Assert.Equal(3, asked);
            Assert.Equal(128, device.Taken[0]);
            Assert.False(device.Storage.ContainsKey(0x0803));
        }

        // Normal user: above 2.1.4 and below the new version (2.2.5 in the first test); test user:
        // above 2.1.4 up to the new version; special user: on 2.1.4 only.
        [Fact]
        public void VersionRulesDecideWhetherTheItemShows()
        {
            var device = Connect(new Version(2, 1, 4));
            Assert.Null(FirmwareItem());
            SwitchUser("Force Update", "Syrovio");
            Assert.NotNull(FirmwareItem());
            SwitchUser("Test Syrovio", "Acme");
            Assert.Null(FirmwareItem());

            // The device restarts with the new version: the app loses it and reconnects.
            device.SetVersion(new Version(2, 3, 0));
            _radio.LoseConnection(_hall);
            Until(() => AppHarness.Screen.Contains("SearchingDeviceView"));
            Until(() => !AppHarness.Screen.Contains("SearchingDeviceView") && Mvx.Resolve<ILuxEyeControllerManager>().ActiveController.State == ControllerState.Online);
            Assert.NotNull(FirmwareItem());
            SwitchUser("Ada Lovelace", "Works");
            Assert.Null(FirmwareItem());
        }

        // --- the app, started as on a phone, with the device connected ---

        private static FirmwareDevice Connect(Version version, byte[] fileInfo = null)
        {
            _radio = new SimulatedRadio();
            var hall = Devices.DeviceList(radio: _radio).Devices.First(d => d.Name == "Hall");
            _hall = hall.Device;
            var device = new FirmwareDevice(SimulatedRadio.Simulation(_hall), version);
            device.Storage[0x0800] = fileInfo ?? new byte[16];
            AppHarness.Dialogs.Enqueue(DeviceMock.AdminPassword);
            hall.ToggleConnectionCommand.Execute(null);
            Until(() => AppHarness.Top is HomeViewModel home && home.IsCurrentDeviceOnline);
            return device;
        }

        /// <summary>Menu, Settings, the user profile: another name and company, saved.</summary>
        private static void SwitchUser(string name, string company)
        {
            ((SettingsViewModel)Devices.Menu(AppResources.Settings)).OpenUserInfoViewCommand.Execute(null);
            AppHarness.Idle();
            var profile = (UserDetailsViewModel)AppHarness.Top;
            profile.Name = name;
            profile.Company = company;
            profile.SaveCommand.Execute(null);
            AppHarness.Idle();
        }

        private static NotificationViewModel FirmwareItem()
        {
            var tabs = (TabbedPage)((NavigationPage)AppHarness.Presenter.RootMasterDetailPage.Detail).RootPage;
            tabs.CurrentPage = tabs.Children.First(p => p.BindingContext is NotificationsTabViewModel);
            AppHarness.Idle();
            var notifications = (NotificationsTabViewModel)tabs.CurrentPage.BindingContext;
            return notifications.Notifications.SingleOrDefault(n => n.Type == NotificationType.FirmwareUpdate);
        }

        private static byte[] Embedded(string name)
        {
            var stream = typeof(AppResources).Assembly.GetManifestResourceStream("Syrovio.LUXeye.Core.Resources.firmware." + name);
            return new BinaryReader(stream).ReadBytes((int)stream.Length);
        }

        private static void Until(Func<bool> done) => Assert.True(Devices.Until(done, 8), "Timed out; the app shows:\n" + AppHarness.Screen);

        // --- the update page as the user sees it: the texts and buttons shown ---

        private static Page Page => ((NavigationPage)Application.Current.NavigationProxy.ModalStack.Last()).CurrentPage;

        private static IEnumerable<Element> Shown(Element element, bool hidden = false) =>
            !hidden && element is VisualElement v && !v.IsVisible
                ? Enumerable.Empty<Element>()
                : new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(e => Shown(e, hidden)));

        private static string Texts() => string.Join("\n", Shown(Page).OfType<Label>().Select(l => l.Text));

        /// <summary>The texts the page's labels take from now on.</summary>
        private static List<string> Watch()
        {
            var texts = new List<string>();
            foreach (var label in Shown(Page, true).OfType<Label>())
                label.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Label.Text)) texts.Add(((Label)s).Text); };
            return texts;
        }

        private static void Press(string text) => Shown(Page).OfType<Button>().Single(b => b.Text == text).Command.Execute(null);

        /// <summary>
        /// The firmware topic (08) of the simulated device, in place of its medium characteristic:
        /// it keeps the file info (08/00) with the pages written, takes the blocks (08/01) of the
        /// current page in order with block OK (08/07) or block error (08/04, naming the block it
        /// expects), reports each finished page (page OK, 08/05) and answers the status (08/02)
        /// with the CRC16 check of what it received. PerformUpdate (08/03) is a stored short.
        /// </summary>
        private class FirmwareDevice : PropertyMediumCharacteristicMock
        {
            private readonly PropertyNotificationCharacteristicMock _notification;
            private byte _nextBlock;

            public FirmwareDevice(DeviceMock device, Version version) : base(device.PropertyStorage)
            {
                Storage = device.PropertyStorage;
                SetVersion(version);
                var service = (ConfigurationServiceMock)device.GetServiceAsync(UuidRegistry.Gatt.Service.Configuration).Result;
                _notification = service.PropertyNotification;
                var index = service.Characteristics.IndexOf(service.Characteristics.OfType<PropertyMediumCharacteristicMock>().Single());
                service.Characteristics[index] = this;
            }

            public IDictionary<int, byte[]> Storage { get; }

            public void SetVersion(Version version) =>
                Storage[0x0103] = BitConverter.GetBytes((short)version.Build).Concat(new[] { (byte)version.Minor, (byte)version.Major }).ToArray();

            public byte[] Received { get; private set; } = new byte[0];

            /// <summary>How the device answers a block of a page: true OK, false error, null not at all.</summary>
            public Func<int, int, bool?> Answer { get; set; } = (page, block) => true;

            /// <summary>Blocks taken per page.</summary>
            public int[] Taken { get; } = new int[2];

            private byte[] Info => Storage[0x0800];

            public override void Write(byte[] data)
            {
                var write = IsWriteRequest(data);
                if (data[0] == 0x08 && data[1] == 0x01 && write)
                {
                    TakeBlock(data[3], data.Skip(4).ToArray());
                    return;
                }
                if (data[0] == 0x08 && data[1] == 0x00 && write)
                {
                    if (!data.Skip(3).Take(10).SequenceEqual(Info.Take(10)))
                        Received = new byte[BitConverter.ToInt32(data, 3)];
                    _nextBlock = 0;
                }
                if (data[0] == 0x08 && data[1] == 0x02)
                    Storage[0x0802] = new byte[8].Concat(new[] { (byte)(Utils.calcCRC16(Received, Received.Length) == BitConverter.ToUInt16(Info, 4) ? 1 : 0) }).ToArray();
                base.Write(data);
            }

            private void TakeBlock(byte block, byte[] bytes)
            {
                var info = Info;
                var page = info[11];
                var answer = Answer(page, block);
                if (answer == null)
                    return;
                if (answer == false || block != _nextBlock)
                {
                    Notify(0x04, _nextBlock);
                    return;
                }

                var offset = page * 2048 + block * 16;
                bytes.Take(Received.Length - offset).ToArray().CopyTo(Received, offset);
                Taken[page]++;
                _nextBlock++;
                Notify(0x07, block);
                if (_nextBlock == 128 || offset + 16 >= Received.Length)
                {
                    info[11]++;
                    _nextBlock = 0;
                    Notify(0x05, page);
                }
            }

            private void Notify(byte propertyId, byte value)
            {
                Storage[0x0800 | propertyId] = new[] { value, (byte)0, (byte)0, (byte)0 };
                _notification.Notify(0x08, propertyId);
            }
        }
    }
}
