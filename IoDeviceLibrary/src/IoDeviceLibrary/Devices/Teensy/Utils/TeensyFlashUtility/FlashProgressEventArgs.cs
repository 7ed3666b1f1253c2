/*
 * Instances are built only through the static factory methods, one per stage, each filling just
 * the fields its stage uses. The constructor and setters are private, so an instance cannot change
 * once made. Fields a stage does not set keep their defaults: null for the strings and the
 * exception.
 */
namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
  using System;
  using System.Runtime.InteropServices;
  using IoDeviceLibrary.Devices.Teensy.TeensyCommon;

  /// <summary>
  /// One step of a firmware update pass for one board: what happened (Stage), the versions
  /// involved, and the message or exception of a failure.
  /// </summary>
  [ComVisible(false)]
  public class FlashProgressEventArgs : EventArgs
  {
    public enum FlashStageType
    {
      ProcessStarted,
      BoardUpdated,
      UpdateNotRequired,
      VersionCheckFinished,
      UpdateFailed,
      UpdateError
    }

    public TeensyDevice Board { get; private set; }
    public FlashStageType Stage { get; private set; }
    public bool UpdateRequired { get; private set; }
    public string InstalledVersion { get; private set; }
    public string LatestVersion { get; private set; }
    public string Message { get; private set; }
    public Exception Error { get; private set; }

    private FlashProgressEventArgs(TeensyDevice board, FlashStageType stage)
    {
      Board = board;
      Stage = stage;
    }

    public static FlashProgressEventArgs ProcessStarted(TeensyDevice board)
    {
      return new FlashProgressEventArgs(board, FlashStageType.ProcessStarted);
    }

    public static FlashProgressEventArgs BoardUpdated(TeensyDevice board, string installedVersion, string latestVersion)
    {
      return new FlashProgressEventArgs(board, FlashStageType.BoardUpdated) { InstalledVersion = installedVersion, LatestVersion = latestVersion };
    }

    public static FlashProgressEventArgs UpdateNotRequired(TeensyDevice board)
    {
      return new FlashProgressEventArgs(board, FlashStageType.UpdateNotRequired);
    }

    /// <summary>
    /// The only stage that sets UpdateRequired; for every other stage it reads false.
    /// </summary>
    public static FlashProgressEventArgs VersionCheckFinished(TeensyDevice board, bool updateRequired, string installedVersion, string latestVersion)
    {
      return new FlashProgressEventArgs(board, FlashStageType.VersionCheckFinished) { UpdateRequired = updateRequired, InstalledVersion = installedVersion, LatestVersion = latestVersion };
    }

    public static FlashProgressEventArgs UpdateFailed(TeensyDevice board, string message)
    {
      return new FlashProgressEventArgs(board, FlashStageType.UpdateFailed) { Message = message };
    }

    /// <summary>
    /// Message copies error.Message, so a handler can show Message for both failure stages. The
    /// error must not be null, since its Message is read here.
    /// </summary>
    public static FlashProgressEventArgs UpdateError(TeensyDevice board, Exception error)
    {
      return new FlashProgressEventArgs(board, FlashStageType.UpdateError) { Message = error.Message, Error = error };
    }
  }
}
