/*
 * Turns a json string into firmware metadata that must carry a non-empty "version" value; any
 * parse or content failure surfaces as ApplicationException.
 */
namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
  using System;
  using System.Runtime.InteropServices;
  using Newtonsoft.Json;

  [ComVisible(false)]
  public class TeensyFirmwareMetadata
  {
    [JsonProperty("version")]
    public string Version { get; private set; }

    /// <summary>
    /// Private, so instances come only from FromString through Json.NET, which fills the private
    /// Version setter via the JsonProperty mapping.
    /// </summary>
    private TeensyFirmwareMetadata()
    {
    }

    public static TeensyFirmwareMetadata FromString(string source)
    {
      TeensyFirmwareMetadata result;
      try
      {
        result = JsonConvert.DeserializeObject<TeensyFirmwareMetadata>(source);
      }
      catch (Exception ex)
      {
        throw new ApplicationException("Error deserializing json teensy metadata: " + ex.Message);
      }

      // Example: "{}" or "{\"version\":\"\"}" deserializes without error but is rejected here.
      if (string.IsNullOrEmpty(result.Version))
      {
        throw new ApplicationException("Missing or empty 'Version' in json teensy metadata");
      }

      return result;
    }
  }
}
