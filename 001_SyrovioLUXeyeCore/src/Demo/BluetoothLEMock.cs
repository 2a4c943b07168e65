/*
 * Stands in for the BLE plugin's Bluetooth interface, reporting Bluetooth as on and available and
 * handing out a demo adapter.
 */
using Syrovio.LUXeye.Core.Demo.Devices;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;

namespace Syrovio.LUXeye.Core.Demo
{
    public class BluetoothLEMock : IBluetoothLE
    {
        #region Properties

        public BluetoothState State => BluetoothState.On;

        public bool IsAvailable => true;

        public bool IsOn => true;

        /// <summary>
        /// Each access constructs a new adapter mock, seeded with a fixed device info state.
        /// </summary>
        public IAdapter Adapter => new AdapterMock(DeviceMock.DeviceInfoStates.IsNotFactoryNewNoAdminPwdNoUserPwd);

        #endregion

        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }
}
