/*
 * Wraps the firmware for one board type. The constructor immediately asks the given
 * IFirmwareReader for the metadata and then the binary. It records the outcome in IsValid,
 * Metadata, BinaryContent and ErrorDescription instead of throwing. TeensyFlashUtility builds one
 * of these per board, checks IsValid, compares Metadata.Version with the installed version, and
 * passes the instance to the flasher.
 */
namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
  using System;
  using System.Diagnostics;
  using System.Runtime.InteropServices;
  using CommonLibrary;

  [ComVisible(false)]
  public class TeensyFirmware
  {
    private string className = "TeensyFirmware";

    public TeensyFirmware(Enums.TeensyFirmwareBoardType boardType, IFirmwareReader firmwareReader)
    {
      string methodName = "::" + this.className;
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      this.BoardType = boardType;
      this.FirmwareReader = firmwareReader;
      // Must run after BoardType and FirmwareReader are set, because both reads use them.
      this.initializeProperties();
    }

    public Enums.TeensyFirmwareBoardType BoardType { get; private set; }
    public TeensyFirmwareMetadata Metadata { get; private set; }
    public byte[] BinaryContent { get; private set; }
    public bool IsValid { get; private set; }
    public string ErrorDescription { get; private set; }

    private IFirmwareReader FirmwareReader { get; }

    private void initializeProperties()
    {
      string methodName = "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      try
      {
        // Exceptions other than ApplicationException from the reader, such as an
        // InvalidCastException from a binary resource of the wrong type, escape
        // readFirmwareContentAndMetadata and land in the catch below, which records the full
        // exception text.
        this.IsValid = readFirmwareContentAndMetadata();
      }
      catch (Exception ex)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventLevel.Low, this.className + methodName + ": " + ex.ToString());
        this.ErrorDescription = "Unhandled exception reading firmware content and/or metadata: " + ex.ToString();
        this.IsValid = false;
      }
    }

    /// <summary>
    /// Metadata is read first; if that fails, the binary is never requested and BinaryContent stays
    /// null. The method returns false on the first ApplicationException, so ErrorDescription names
    /// only that first failure.
    /// </summary>
    private bool readFirmwareContentAndMetadata()
    {
      string methodName = "::readFirmwareContentAndMetadata";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      try
      {
        this.Metadata = FirmwareReader.GetFirmwareMetadata(this.BoardType);
      }
      catch (ApplicationException mdEx)
      {
        this.ErrorDescription = "Cannot get firmware metadata for board type " + this.BoardType.ToString() + ": " + mdEx.Message;
        return false;
      }

      try
      {
        this.BinaryContent = FirmwareReader.GetFirmwareBinary(this.BoardType);
      }
      catch (ApplicationException ex)
      {
        this.ErrorDescription = "Cannot get firmware binary content for board type " + this.BoardType.ToString() + ": " + ex.Message;
        return false;
      }

      return true;
    }

    private bool tryParseFirmwareMetadata(string fwMetadata)
    {
      string methodName = "::tryParseFirmwareMetadata";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      try
      {
        this.Metadata = TeensyFirmwareMetadata.FromString(fwMetadata);
      }
      catch (ApplicationException ae)
      {
        ErrorDescription = ae.Message;
        return false;
      }

      return true;
    }
  }
}
