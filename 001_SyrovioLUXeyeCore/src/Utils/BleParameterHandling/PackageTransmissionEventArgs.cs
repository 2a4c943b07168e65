/*
 * Carries the outcome of one packet transfer: an error code and, optionally, the total payload
 * size, the bytes sent so far and the bytes in this packet.
 */
using System;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public class PackageTransmissionEventArgs : EventArgs
    {
        public PackageTransmissionEventArgs(TransmissionError transmissionError, uint dataSize,
            uint totalDataTransmited, uint dataTransmited)
            : this(transmissionError)
        {
            DataSize = dataSize;
            DataTransmited = dataTransmited;
            TotalDataTransmited = totalDataTransmited;
        }

        /// <summary>
        /// The error-only form leaves every size at zero.
        /// </summary>
        public PackageTransmissionEventArgs(TransmissionError transmissionError)
        {
            TransmissionError = transmissionError;
        }

        public uint DataSize { get; }

        private uint DataTransmited { get; }

        public uint TotalDataTransmited { get; }

        public TransmissionError TransmissionError { get; }
    }
}
