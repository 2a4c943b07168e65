/*
 * Carries a block of firmware file bytes as a long package (topic FirmwareUpdater, property id 1).
 * While SetAsync runs, the caller's callback is attached to the handler's
 * LongCharacteristicPackageSent event, so the caller can follow the transmission.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
	/// <summary>
	/// Class for pcs parameter with topic firmware updater, property id 1 and long property type
	/// </summary>
	public class FileDataPackage : PcsParameter<byte[]>
	{
		readonly EventHandler<PackageTransmissionEventArgs> _longCharacteristicPackageSentCallback;
		
		/// <summary>
		/// The callback is required; null throws ArgumentNullException, though only after the base
		/// constructor has stored the data.
		/// </summary>
		public FileDataPackage(IPcsParameterHandler parameterHandler, byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback)
			: base(new ParameterMetaData(TopicIds.FirmwareUpdater,
				1, PropertyType.Long,
				typeof(FileDataPackage).Name), parameterHandler, data)
		{
			if (longCharacteristicPackageSentCallback == null)
			{
				throw new ArgumentNullException(nameof(longCharacteristicPackageSentCallback));
			}
			_longCharacteristicPackageSentCallback = longCharacteristicPackageSentCallback;
		}

		public override async Task<bool> SetAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Subscribing before the awaited write lets events raised while this package is sent
			// reach the callback. Removing it afterwards keeps later writes through the same
			// handler from reporting to it.
			ParameterHandler.LongCharacteristicPackageSent += _longCharacteristicPackageSentCallback;
			var result = await base.SetAsync(cancellationToken);
			ParameterHandler.LongCharacteristicPackageSent -= _longCharacteristicPackageSentCallback;
			return result;
		}
	}
}
