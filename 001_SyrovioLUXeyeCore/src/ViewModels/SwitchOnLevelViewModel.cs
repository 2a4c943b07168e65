/*
 * Reuses the inherited light-level screen to edit the active controller's switch-on level: Start
 * copies the stored byte into LightLevel, and saving writes LightLevel back through the
 * parameter's SetAsync, whose boolean result is returned.
 */
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class SwitchOnLevelViewModel : LightLevelViewModel
    {
        public SwitchOnLevelViewModel()
        {
            Title = AppResources.SwitchOnLevel;
        }

        PcsParameter<byte> SwitchOnLevel => ActiveController.Configuration.ConfigParameters.SwitchOnLevel;

        public override void Start()
        {
            base.Start();
            LightLevel = SwitchOnLevel.Value;
        }

        protected override Task<bool> SaveImplAsync()
        {
            return SwitchOnLevel.SetAsync((byte)LightLevel);
        }
    }
}
