using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;

namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// The commissioning of the active controller while it is online, kept in its own table until
    /// it is moved into the commissioning history.
    /// </summary>
    public class CurrentCommissioning : Commissioning
    {
        /// <summary>
        /// Takes a snapshot of the values the controller holds now; nothing is read from the
        /// device. Errors that were never read count as none.
        /// </summary>
        public void InitializeFromController(ILuxEyeController controller)
        {
            DeviceInfo = new DeviceInfo(controller.DeviceInfo);
            Configuration = new Configuration(controller.Configuration);
            DeviceId = controller.Id;
            DeviceName = controller.Name;
            Type = controller.Type;
            FwVersion = DeviceInfo.FwVersion;

            var deviceErrors = controller.LiveData.DeviceErrors;
            DeviceErrors = deviceErrors.IsUpdated ? deviceErrors.Value : (byte)0;
            PresentationMode = controller.IsPresentationModeActive;

            var pirTestMode = controller.LiveData.PirTestMode.Value;
            IsInPirTestMode = pirTestMode == PirTestModeState.TestModeFromApp ||
                              pirTestMode == PirTestModeState.TestModeFromPoti;
        }

        /// <summary>
        /// A new history record with the same values; its Id is left to the history table.
        /// </summary>
        public Commissioning ToCommissioning()
        {
            return new Commissioning
            {
                DeviceId = DeviceId,
                DeviceName = DeviceName,
                Type = Type,
                LastModified = LastModified,
                FwVersion = FwVersion,
                DeviceErrors = DeviceErrors,
                PresentationMode = PresentationMode,
                IsInPirTestMode = IsInPirTestMode,
                DeviceInfo = DeviceInfo,
                Configuration = Configuration
            };
        }
    }
}
