using System;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors
{
	/// <summary>
	/// Converts an error enum bit into the localized string text that can be displayed to the user
	/// </summary>
	public static class ErrorToStringConverter
	{
		public static string GetErrorString(ErrorIndex error)
		{
			// Only these four indexes have text. Any other ErrorIndex, including one newly added,
			// throws.
			switch (error)
			{
				case ErrorIndex.DaliUartShortcut:
					return AppResources.DaliShortCut;
				case ErrorIndex.DaliUartNoise:
					return AppResources.DisturbedDaliLine;
				case ErrorIndex.DaliUartNoDevice:
					return AppResources.ErrorNoDaliDeviceDetected;
				case ErrorIndex.DaliUartLampFailure:
					return AppResources.DaliUartLampFailure;
			}
			throw new ArgumentException("Missing case for ErrorIndex enum.");
		}
	}
}
