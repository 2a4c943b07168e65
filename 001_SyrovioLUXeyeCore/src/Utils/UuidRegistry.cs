/*
 * Holds the fixed GUIDs used to recognise controller types and to address GATT services and
 * characteristics on the Bluetooth LE devices, grouped into nested static classes by role. The
 * values are plain constants compared by equality, and GetLightServiceUuid is the one piece of
 * logic, choosing a light service from a controller type.
 */
using System;

namespace Syrovio.LUXeye.Core.Utils
{
    public static class UuidRegistry
    {
        public static class ControllerType
        {
            /// <summary>
            /// There is one identifier per controller type, matching the Dali and Switch values of
            /// EsmxType.
            /// </summary>
            public static readonly Guid Dali = new Guid("B9055D80-8925-11E5-BE05-0002A5D5C51B");
            public static readonly Guid Switch = new Guid("C13772E0-8925-11E5-98BB-0002A5D5C51B");
        }

        public static class Gatt
        {
            public static class Service
            {
                public static readonly Guid Configuration = new Guid("BE5E5100-7E4A-11E5-A47F-0002A5D5C51B");
                public static readonly Guid IdentifyDevice = new Guid("125E2520-7D9F-11E5-99F9-0002A5D5C51B");

                /// <summary>
                /// There is one light service per controller type; GetLightServiceUuid chooses
                /// between them.
                /// </summary>
                public static readonly Guid DaliLight = new Guid("0F25FD00-7D7D-11E5-8543-0002A5D5C51B");
                public static readonly Guid SwitchLight = new Guid("D6B60180-7E4A-11E5-B80D-0002A5D5C51B");

                /// <summary>
                /// Gets the GUID of the service which holds light info (e.g. state and level) for given controller.
                /// </summary>
                public static Guid GetLightServiceUuid(Models.Device.EsmxType controllerType)
                {
                    // Only Dali and Switch map to a service. EsmxType.Unknown, or any other value,
                    // throws InvalidOperationException rather than returning an empty GUID.
                    if (controllerType == Models.Device.EsmxType.Dali)
                    {
                        return DaliLight;
                    }
                    if (controllerType == Models.Device.EsmxType.Switch)
                    {
                        return SwitchLight;
                    }
                    throw new InvalidOperationException("Unknown LUXeye controller type");
                }
            }

            public static class Characteristic
            {
                public static readonly Guid IdentifyDevice = new Guid("406374C0-7D9F-11E5-A597-0002A5D5C51B");

                /// <summary>
                /// These two characteristics are declared once and do not vary with the controller
                /// type.
                /// </summary>
                public static readonly Guid LightState = new Guid("3AFD53A0-7D7E-11E5-9A46-0002A5D5C51B");
                public static readonly Guid LightLevel = new Guid("710B85C0-7D7E-11E5-B31B-0002A5D5C51B");

                // Config - Commissioning
                public static readonly Guid PropertyShort = new Guid("C4297880-7E4A-11E5-8153-0002A5D5C51B");
                public static readonly Guid PropertyMedium = new Guid("C89732E0-7E4A-11E5-BB70-0002A5D5C51B");
                public static readonly Guid PropertyLong = new Guid("CDA39E40-7E4A-11E5-9DC6-0002A5D5C51B");
                public static readonly Guid PropertyNotification = new Guid("D23904E0-7E4A-11E5-82D3-0002A5D5C51B");
            }
        }
    }
}
