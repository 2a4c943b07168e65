using System;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// Represents a firmware version stored in a device. Includes firmware indexes for easy use of the version.
	/// </summary>
	public class VersionParameter : PcsParameter<byte[]>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="parameterMetaData"></param>
		/// <param name="parameterHandler"></param>
		public VersionParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler)
			: base(parameterMetaData, parameterHandler, new byte[4])
		{
		}

		/// <summary>
		/// Displays the indexes for various firmware levels
		/// </summary>
		public enum FirmwareIndexes
		{
			/// <summary>
			/// Build spans bytes 0 and 1; Minor is byte 2 and Major byte 3.
			/// </summary>
			Build = 0,
			Minor = 2,
			Major = 3,
		}

		public byte Major
		{
			// Data must hold at least four bytes. If a read replaces it with a shorter array,
			// these accessors throw.
			get { return Data[(int)FirmwareIndexes.Major]; }
			set { Data[(int)FirmwareIndexes.Major] = value; }
		}

		public byte Minor
		{
			get { return Data[(int)FirmwareIndexes.Minor]; }
			set { Data[(int)FirmwareIndexes.Minor] = value; }
		}

		public short Build
		{
			get { return BitConverter.ToInt16(Data, (int)FirmwareIndexes.Build); }
			set
			{
				var versionBytes = BitConverter.GetBytes(value);
				Data[0] = versionBytes[0];
				Data[1] = versionBytes[1];
			}
		}

		/// <summary>
		/// Creates or sets a common .NET System.Version object which can be compared easily with other versions.
		/// </summary>
		public Version Version
		{
			// System.Version throws if any part is negative, so a Build of 0x8000 or higher, read
			// as a negative short, throws here.
			get { return new Version(Major, Minor, Build); }
			set
			{
				// Parts above 255 for Major and Minor, or above 32767 for Build, are truncated by
				// the casts.
				Major = (byte)value.Major;
				Minor = (byte)value.Minor;
				Build = (short)value.Build;
			}
		}
	}
}
