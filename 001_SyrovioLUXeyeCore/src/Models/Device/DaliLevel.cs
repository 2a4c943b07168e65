namespace Syrovio.LUXeye.Core.Models.Device
{
    /// <summary>
    /// A DALI arc power level as the device stores it, in one byte.
    /// </summary>
    public struct DaliLevel
    {
        private DaliLevel(byte daliValue)
        {
            DaliValue = daliValue;
        }

        public byte DaliValue { get; }

        public static DaliLevel FromDaliValue(byte daliValue)
        {
            return new DaliLevel(daliValue);
        }
    }
}
