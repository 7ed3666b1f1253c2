/*
 * Carries the common Teensy version fields plus an ordered list of filter items. Two records are
 * equal only when the base fields match, the other record is also this subtype, and both filter
 * lists hold equal items in the same positions.
 */
namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Devices.Teensy.Apb;

    using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Commands.Apb;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Apb;
    using static IoDeviceLibrary.Protocol.Teensy.Responses.Apb.Enums;
    using static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums;

    using Shared;

    [ComVisible(false)]
    public class ApbVersionInfo : TeensyVersionInfo
    {
        public List<ApbFilterItem> FilterList { get; set; } = new List<ApbFilterItem>();

        public ApbVersionInfo(TeensyVersionInfo other)
            : base(other)
        {
        }
        /// <summary>
        /// Wraps the base null version, so the result starts with an empty filter list. Because it
        /// hides the base static method, the type named at the call site decides which of the two
        /// runs.
        /// </summary>
        public new static ApbVersionInfo NullVersion()
        {
            return new ApbVersionInfo(TeensyVersionInfo.NullVersion());
        }
        public override bool Equals(TeensyVersionInfo otherVersion)
        {
            if (!base.Equals(otherVersion))
            {
                return false;
            }

            var apbVersion = otherVersion as ApbVersionInfo;
            if (apbVersion == null)
            {
                return false;
            }

            // Order matters: two lists holding the same items in a different order compare
            // unequal.
            if (this.FilterList.Count != apbVersion.FilterList.Count)
            {
                return false;
            }

            for (var i = 0; i < this.FilterList.Count; i++)
            {
                if (!this.FilterList[i].Equals(apbVersion.FilterList[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
