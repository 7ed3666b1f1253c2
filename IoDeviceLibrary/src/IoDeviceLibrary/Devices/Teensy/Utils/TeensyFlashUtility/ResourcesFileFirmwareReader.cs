/*
 * Serves Teensy firmware images and their json metadata from the resources that ResourceManager
 * finds for type T. The constructor copies every entry of the resource set for the current UI
 * culture into resourceDictionary once, so later lookups never touch the ResourceManager. Two
 * switches map each board type to a binary resource "<board>_firmware" and a metadata resource
 * "<board>_firmware_info". A missing or empty entry is reported as ApplicationException, which
 * TeensyFirmware catches to mark the firmware invalid.
 */
namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Resources;
  using System.Runtime.InteropServices;
  using IoDeviceLibrary.Devices.Teensy;

  [ComVisible(false)]
  public class ResourcesFileFirmwareReader<T> : IFirmwareReader
  {
    /// <summary>
    /// Maps resource name to value, filled once in the constructor; a value can be any resource
    /// type, such as byte[] or string.
    /// </summary>
    private Dictionary<string, object> resourceDictionary;

    public ResourcesFileFirmwareReader()
    {
      // GetResourceSet with tryParents true falls back through parent cultures to the neutral
      // resources, so a UI culture without its own resources still finds the neutral firmware
      // entries.
      var resourceManager = new ResourceManager(typeof(T));
      var resourceSet = resourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
      // Resource names are unique within a set, so ToDictionary gets one value per key.
      this.resourceDictionary = resourceSet.Cast<DictionaryEntry>().ToDictionary(r => r.Key.ToString(), r => r.Value);
    }

    public byte[] GetFirmwareBinary(Enums.TeensyFirmwareBoardType boardType)
    {
      // An unknown board type throws from the switch here, before any lookup is made.
      var firmwareContentResourceName = this.getFirmwareContentResourceName(boardType);
      // Find the dictionary entry that has the key speciifed in the firmwareContentResourceName variable.
      var result = this.resourceDictionary.Where(p => p.Key == firmwareContentResourceName).SingleOrDefault();
      // Check for a valid dictionary entry result.
      if (result.Equals(default(KeyValuePair<string, object>)))
        throw new ApplicationException("Missing, empty, or invalid type firmware info resource: " + firmwareContentResourceName);

      // The key match above finds at most one entry, and a missing key yields the default pair,
      // which throws. A value that is not a byte[] makes this cast throw InvalidCastException
      // rather than ApplicationException.
      return (byte[])result.Value;
    }

    public TeensyFirmwareMetadata GetFirmwareMetadata(Enums.TeensyFirmwareBoardType boardType)
    {
      string firmwareContentResourceName = this.getFirmwareContentResourceName(boardType); // Onboard firmware content.
      KeyValuePair<string, object> firmwareContentResult = this.resourceDictionary.Where(p => p.Key == firmwareContentResourceName).SingleOrDefault();
      var firmwareBinary = firmwareContentResult.Value;

      var firmwareInfoResourceName = this.getFirmwareInfoResourceName(boardType);
      // Find the dictionary entry that has the key speciifed in the firmwareInfoResourceName variable.
      KeyValuePair<string, object> firmwareInfoResult = this.resourceDictionary.Where(p => p.Key == firmwareInfoResourceName).SingleOrDefault();
      // "as string" gives null both when the entry is absent (the default pair has a null Value)
      // and when it holds a non-string, so both cases fall into the empty check below.
      string firmwareMetadata = firmwareInfoResult.Value as string;
      // Check for a valid dictionary entry result.
      if (string.IsNullOrEmpty(firmwareMetadata))
      {
        throw new ApplicationException("Missing, empty, or invalid type firmware info resource: " + firmwareInfoResourceName);
      }

      // Finally, check to see if we can even parse the json firmware metadata.
      try
      {
        return this.parseFirmwareMetadata(firmwareMetadata);
      }
      catch (Exception ex)
      {
        // Only the inner message is kept, so callers such as TeensyFirmware see neither the
        // original exception type nor its stack trace.
        throw new ApplicationException("Error parsing firmware metadata: " + ex.Message);
      }
    }

    /// <summary>
    /// Example: FW_BOARD_PMB4 gives "pmb4_firmware_info". This switch must stay in step with
    /// getFirmwareContentResourceName so that both resources of a board share one prefix.
    /// </summary>
    private string getFirmwareInfoResourceName(Enums.TeensyFirmwareBoardType boardType)
    {
      switch (boardType)
      {
        case Enums.TeensyFirmwareBoardType.FW_BOARD_APB: return "apb_firmware_info";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_PMB: return "pmb_firmware_info";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_PMB4: return "pmb4_firmware_info";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_MPB: return "mpb_firmware_info";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_MPB2: return "mpb2_firmware_info";
        default: throw new ApplicationException(string.Format("Unknown board type: {0}", boardType));
      }
    }

    private string getFirmwareContentResourceName(Enums.TeensyFirmwareBoardType boardType)
    {
      switch (boardType)
      {
        case Enums.TeensyFirmwareBoardType.FW_BOARD_APB: return "apb_firmware";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_PMB: return "pmb_firmware";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_PMB4: return "pmb4_firmware";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_MPB: return "mpb_firmware";
        case Enums.TeensyFirmwareBoardType.FW_BOARD_MPB2: return "mpb2_firmware";
        default: throw new ApplicationException(string.Format("Unknown board type: {0}", boardType));
      }
    }

    /// <summary>
    /// Delegates to TeensyFirmwareMetadata.FromString, which throws ApplicationException for bad
    /// json or an empty version.
    /// </summary>
    private TeensyFirmwareMetadata parseFirmwareMetadata(string fwMetadata)
    {
      return TeensyFirmwareMetadata.FromString(fwMetadata);
    }
  }
}
