/*
 * Turns profile types, or their names as strings, into localized display names and descriptions by
 * looking them up in static dictionaries of resource getters. Descriptions depend on the device
 * type: Dali and Switch each use their own table, and any other device type gets an empty string.
 * Every method catches any exception, so an unmapped profile or an unparsable string falls back to
 * plain text instead of failing.
 */
using System;
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    public static class ProfileExtensions
    {
        /// <summary>
        /// A profile missing from typeMapping makes the indexer throw. The exception is caught and
        /// the enum's own name is returned instead.
        /// </summary>
        public static string GetLocalizedProfileTypeName(this ProfileType type)
        {
            try
            {
                return typeMapping[type]();
            }
            catch (Exception)
            {
                return type.ToString();
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and also accepts numeric strings, so "2" becomes the
        /// ProfileType with value 2. Text that does not parse, or a value that is not in the table,
        /// returns the input unchanged.
        /// </summary>
        public static string GetLocalizedProfileTypeName(this string profileKey)
        {
            try
            {
                return typeMapping[(ProfileType) Enum.Parse(typeof(ProfileType), profileKey)]();
            }
            catch (Exception)
            {
                return profileKey;
            }
        }

        /// <summary>
        /// The catch returns the device type's name rather than the profile's. For example, an
        /// unmapped profile on a Dali device yields "Dali".
        /// </summary>
        public static string GetLocalizedProfileTypeDescription(this ProfileType profileType, EsmxType deviceType)
        {
            try
            {
                switch (deviceType)
                {
                    case EsmxType.Dali:
                        return typeDescriptionMapping[profileType]();
                    case EsmxType.Switch:
                        return typeDescriptionMappingSwitch[profileType]();
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                return deviceType.ToString();
            }
        }

        /// <summary>
        /// A parse failure falls back to the input string. A lookup failure is already caught
        /// inside the overload called here, which returns the device type name.
        /// </summary>
        public static string GetLocalizedProfileTypeDescription(this string profileKey, EsmxType deviceType)
        {
            try
            {
                return GetLocalizedProfileTypeDescription((ProfileType) Enum.Parse(typeof(ProfileType), profileKey), deviceType);
            }
            catch (Exception)
            {
                return profileKey;
            }
        }

        /// <summary>
        /// The values are getters rather than strings, so each call reads the resource at that
        /// moment instead of once when the type is initialized.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeMapping =
            new Dictionary<ProfileType, Func<string>>
            {
                {ProfileType.SingleOffice, () => AppResources.SingleOffice },
                {ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOffice },
                {ProfileType.MeetingRoom, () => AppResources.MeetingRoom },
                {ProfileType.Toilet, () => AppResources.Toilet },
                {ProfileType.Corridors, () => AppResources.Corridors },
                {ProfileType.Stairs, () => AppResources.Stairs }
            };

        /// <summary>
        /// Description table used for Dali devices. A profile missing here makes descriptions fall
        /// back to the device type name.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeDescriptionMapping =
            new Dictionary<ProfileType, Func<string>>
            {
                {ProfileType.SingleOffice, () => AppResources.SingleOfficeDescription },
                {ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOfficeDescription },
                {ProfileType.MeetingRoom, () => AppResources.MeetingRoomDescription },
                {ProfileType.Toilet, () => AppResources.ToiletDescription },
                {ProfileType.Corridors, () => AppResources.CorridorsDescription },
                {ProfileType.Stairs, () => AppResources.StairsDescription }
            };

        /// <summary>
        /// Switch devices use this separate set of descriptions, keyed by the same six profiles.
        /// </summary>
        private static readonly Dictionary<ProfileType, Func<string>> typeDescriptionMappingSwitch =
            new Dictionary<ProfileType, Func<string>>
            {
                {ProfileType.SingleOffice, () => AppResources.SingleOfficeDescriptionSwitch },
                {ProfileType.OpenPlanOffice, () => AppResources.OpenPlanOfficeDescriptionSwitch },
                {ProfileType.MeetingRoom, () => AppResources.MeetingRoomDescriptionSwitch },
                {ProfileType.Toilet, () => AppResources.ToiletDescriptionSwitch },
                {ProfileType.Corridors, () => AppResources.CorridorsDescriptionSwitch },
                {ProfileType.Stairs, () => AppResources.StairsDescriptionSwitch }
            };
    }
}
