/*
 * NoError is 0, so a default TransmissionError means no error.
 */
namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public enum TransmissionError
    {
        NoError,
        Error,
    }
}
