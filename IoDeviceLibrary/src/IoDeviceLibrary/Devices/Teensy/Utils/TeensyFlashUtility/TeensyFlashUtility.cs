/*
 * Checks and flashes firmware on Teensy boards and reports each board's outcome through
 * FlashProgressChanged. UpdateBoards runs on the caller's thread, EnqueueBoardUpdate feeds a queue
 * drained by one pool task, and BeginUpdateBoards uses a BackgroundWorker that can be cancelled
 * between boards. All three end in doUpdateBoards, which holds updateLockObject for its whole run.
 * For each board it picks a TeensyFirmware by device type and PCA and applies the configured
 * policy; when an update is needed it closes the port, flashes with TyCmdTeensyUpdater and
 * reconnects.
 */
namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.IO.Compression;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Threading.Tasks;
  using CommonLibrary;
  using DataManager = IoDeviceLibrary.DataManager;
  using IoDeviceLibrary.Devices.Teensy.TeensyCommon;

  [ComVisible(false)]
  public class TeensyFlashUtility
  {
    /// <summary>
    /// Determines whether the teensy firmware should be flashed or not.
    /// </summary>
    private enum FirmwareUpdatePolicyType : byte
    {
      /// <summary>
      /// Under DoNotUpdate neither policy test in doUpdateBoards passes, so only forceUpdate leads
      /// to a flash.
      /// </summary>
      DoNotUpdate = 0,
      UpdateIfNewer = 1,
      UpdateIfDifferent = 2
    }

    #region Private Fields

    /// <summary>
    /// Packs the three update arguments into the single object that RunWorkerAsync accepts;
    /// teensyFlash_DoWork unboxes it.
    /// </summary>
    private struct teensyUpdateArgumentStruct
    {
      public List<TeensyDevice> Boards;
      public bool ForceUpdate;
      public bool OnlyCheckNoUpdate;
    }

    private string className = "TensyFlashUtility"; // Class Name
    /// <summary>
    /// Replaced on every BeginUpdateBoards call, so IsBusy and CancelFlash only ever see the latest
    /// worker.
    /// </summary>
    private BackgroundWorker backgroundWorkerFlash;

    /// <summary>
    /// Used when the configured setting is not a defined FirmwareUpdatePolicyType value.
    /// </summary>
    private const FirmwareUpdatePolicyType DEFAULT_FIRMWARE_UPDATE_POLICY = FirmwareUpdatePolicyType.UpdateIfDifferent;

    /// <summary>
    /// Flags whose check-then-set is done while holding a lock.
    /// </summary>
    private bool updateInProgress = false;
    /// <summary>
    /// Held by doUpdateBoards for a whole run, including flashing and the 5 second waits, so an
    /// update started on another thread blocks until the current one ends.
    /// </summary>
    private readonly object updateLockObject = new object();
    /// <summary>
    /// Guards processingBoardUpdateLoop, so that the flag test in EnqueueBoardUpdate and the
    /// empty-queue check in tryDequeueBoardUpdate happen as single steps.
    /// </summary>
    private object updateQueueLockObject = new object();
    private ConcurrentQueue<TeensyDevice> boardUpdateQueue = new ConcurrentQueue<TeensyDevice>();
    private IFirmwareReader firmwareReader;
    /// <summary>
    /// True while a drain task runs or is about to start. At most one drain loop exists, because
    /// the flag is tested and set in one locked step.
    /// </summary>
    private bool processingBoardUpdateLoop = false;

    /// <summary>
    /// Set only on the BackgroundWorker thread by teensyFlash_DoWork. Threads running UpdateBoards
    /// or the queue loop see null here, so their runs cannot be cancelled.
    /// </summary>
    [ThreadStatic]
    private static BackgroundWorker flashWorkerOnThread;

    #endregion Private Fields

    #region Public Events

    /// <summary>
    /// Raised synchronously on whichever thread runs doUpdateBoards: the caller's thread, a pool
    /// thread or the worker thread.
    /// </summary>
    public event EventHandler<FlashProgressEventArgs> FlashProgressChanged;

    #endregion Public Events

    #region Public Properties

    /// <summary>
    /// False until BeginUpdateBoards has run, and never reflects UpdateBoards or the queue loop.
    /// </summary>
    public bool IsBusy
    {
      get
      {
        if (this.backgroundWorkerFlash != null)
        {
          return this.backgroundWorkerFlash.IsBusy;
        }
        else
          return false;
      }
    }

    #endregion Public Properties

    #region Private Properties

    /// <summary>
    /// Set once in the constructor from the DataManager setting.
    /// </summary>
    private FirmwareUpdatePolicyType FirmwareUpdatePolicy { get; set; }

    #endregion Private Properties

    #region Public Methods

    /// <summary>
    /// Updates firmware in a list of teensy boards.
    /// </summary>
    /// <param name="boards">The boards/devices that will get updated.</param>
    /// <param name="forceUpdate">Force an update?</param>
    /// <param name="onlyCheckNoUpdate">Only check for available updates, but don't update</param>
    public void UpdateBoards(List<TeensyDevice> boards, bool forceUpdate, bool onlyCheckNoUpdate)
    {
      string methodName = "::UpdateBoards";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      // Returns only after every board is processed; per-board results arrive through
      // FlashProgressChanged, not through a return value.
      this.doUpdateBoards(boards, forceUpdate, onlyCheckNoUpdate);
    }

    public void EnqueueBoardUpdate(TeensyDevice board)
    {
      // The board is enqueued before the flag check. A loop finishing at the same time therefore
      // either dequeues this board or has already cleared the flag, and then this call starts a
      // new loop. Example: the loop finds the queue empty and clears the flag; this call then
      // reads false and starts a task, so the board is not stranded.
      this.boardUpdateQueue.Enqueue(board);

      bool startLoop;
      lock (this.updateQueueLockObject)
      {
        startLoop = !this.processingBoardUpdateLoop;
        this.processingBoardUpdateLoop = true;
      }

      if (startLoop)
      {
        // Task.Run is not awaited, so EnqueueBoardUpdate returns at once and the loop runs on a
        // pool thread.
        Task.Run(new Action(() =>
        {
          try
          {
            while (this.tryDequeueBoardUpdate(out TeensyDevice result))
            {
              // Each queued board is processed alone, never forced and never check-only, so the
              // policy alone decides whether it is flashed.
              this.doUpdateBoards(new List<TeensyDevice>() { result }, false, false);
            }
          }
          catch
          {
            // Cleared if an update throws, so the next EnqueueBoardUpdate can start a new loop; a
            // normal exit clears it when the queue is found empty.
            lock (this.updateQueueLockObject)
            {
              this.processingBoardUpdateLoop = false;
            }
            throw;
          }
        }));
      }
    }

    /// <summary>
    /// Updates firmware in a list of teensy boards using a background worker.
    /// </summary>
    /// <param name="boards">The boards/devices that will get updated.</param>
    /// <param name="forceUpdate">Force an update?</param>
    /// <param name="onlyCheckNoUpdate">Only check for available updates, but don't update</param>
    public void BeginUpdateBoards(List<TeensyDevice> boards, bool forceUpdate, bool onlyCheckNoUpdate)
    {
      // A fresh worker is made on each call. A second call while one is busy starts another
      // worker, whose doUpdateBoards waits on updateLockObject.
      this.backgroundWorkerFlash = new BackgroundWorker();
      this.backgroundWorkerFlash.WorkerReportsProgress = true;
      // Cancellation is on; a pending cancel stops the update before the next board.
      this.backgroundWorkerFlash.WorkerSupportsCancellation = true;
      this.backgroundWorkerFlash.DoWork += new System.ComponentModel.DoWorkEventHandler(this.teensyFlash_DoWork);

      teensyUpdateArgumentStruct args =
      new teensyUpdateArgumentStruct
      {
        Boards = boards,
        ForceUpdate = forceUpdate,
        OnlyCheckNoUpdate = onlyCheckNoUpdate
      };

      // Returns immediately; the boards are processed on the worker thread.
      this.backgroundWorkerFlash.RunWorkerAsync(args);
    }

    #endregion Public Methods

    #region Public CTOR

    public TeensyFlashUtility(IFirmwareReader firmwareReader)
    {
      string methodName = "::" + this.className;
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      this.firmwareReader = firmwareReader;
      // DataManager.Instance must be usable at construction, because the update policy is read
      // from it here.
      this.InitializeProperties();
    }

    #endregion Public CTOR

    #region Private Methods

    /// <summary>
    /// Initialize class properties
    /// </summary>
    private void InitializeProperties()
    {
      string methodName = "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      // Get the firmware update configuration.
      if (Enum.IsDefined(typeof(FirmwareUpdatePolicyType), DataManager.Instance.SettingTeensyFirmwareUpdatePolicy))
      {
        // Example: a setting of 1 gives UpdateIfNewer, while 5 is not a defined value and falls to
        // the default branch.
        this.FirmwareUpdatePolicy = (FirmwareUpdatePolicyType)DataManager.Instance.SettingTeensyFirmwareUpdatePolicy;
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, "TeensyUpdate -> Firmware update policy is " + this.FirmwareUpdatePolicy.ToString());
      }
      else
      {
        this.FirmwareUpdatePolicy = DEFAULT_FIRMWARE_UPDATE_POLICY;
        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, "TeensyUpdate -> Firmware update policy not found or invalid. Default of " + this.FirmwareUpdatePolicy.ToString() + " will be used.");
      }
    }

    public void CancelFlash()
    {
      string methodName = "::CancelFlash";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      // CancelAsync only sets CancellationPending. The board being flashed finishes, and the loop
      // stops before the next one.
      if (this.backgroundWorkerFlash != null && this.backgroundWorkerFlash.IsBusy)
      {
        // Cancel the asynchronous operation.
        this.backgroundWorkerFlash.CancelAsync();
      }
    }

    private void teensyFlash_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      string methodName = "::teensyFlash_RunWorkerCompleted";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      if (e.Error != null)
      {
      }
      else if (e.Cancelled)
      {
      }
    }

    private void teensyFlash_DoWork(object sender, DoWorkEventArgs e)
    {
      string methodName = "::teensyFlash_DoWork";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      teensyUpdateArgumentStruct args = (teensyUpdateArgumentStruct)e.Argument;
      // Exposes the worker to doUpdateBoards through the thread-static field, so its loop can test
      // CancellationPending. The finally clears the field so a later use of this pooled thread
      // sees no stale worker.
      flashWorkerOnThread = (BackgroundWorker)sender;
      try
      {
        this.doUpdateBoards(args.Boards, args.ForceUpdate, args.OnlyCheckNoUpdate);
      }
      finally
      {
        flashWorkerOnThread = null;
      }
    }

    private void teensyFlash_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      string methodName = "::teensyFlash_ProgressChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);

      if (this.FlashProgressChanged != null)
      {
      }
    }

    /// <summary>
    /// Per board: skip it if it is disconnected or has no VersionInfo; otherwise choose firmware,
    /// set FirmwareRequiredVersion and FirmwareUpdateRequired, then report a version check, flash,
    /// or report that no update is required. Per-board exceptions are caught and reported as
    /// UpdateError, so one board cannot stop the rest.
    /// </summary>
    private void doUpdateBoards(List<TeensyDevice> boards, bool forceUpdate, bool noUpdateOnlyCheck)
    {
      string methodName = "::doUpdateBoards";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventLevel.Standard, this.className + methodName);
      System.Threading.Monitor.Enter(this.updateLockObject);
      // Monitor is reentrant, so this flag only trips when the same thread re-enters, for example
      // a FlashProgressChanged handler calling UpdateBoards. The monitor is released before the
      // throw so the lock is not left held.
      if (this.updateInProgress)
      {
        System.Threading.Monitor.Exit(this.updateLockObject);
        throw new InvalidOperationException("doUpdateBoards is not thread safe. An update must finish before the next one begins.");
      }
      this.updateInProgress = true;

      try
      {
        // Used only in log text and counts flashed boards, not list positions: it rises after each
        // flash and stops at boards.Count. Example: with 3 boards where the first needs no update,
        // the second logs as "1 of 3".
        int i = 1; // A loop counter for status reporting

        foreach (var board in boards)
        {
          // Checked before each board, so cancellation never interrupts a flash in progress.
          // Boards after the break are untouched and their attempt counts do not change.
          if (flashWorkerOnThread != null && flashWorkerOnThread.CancellationPending) break;
          try
          {
            // Skipped boards get no progress event, but the finally below still increments their
            // FirmwareUpdateAttempts.
            if (board.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected || board.VersionInfo == null)
            {
              continue;
            }

            TeensyFirmware fwBoard = null;
            // ToLower makes the device type match case-insensitive. Unknown types and unlisted PCA
            // values leave fwBoard null, which is reported as missing below.
            switch (board.DeviceType.ToLower())
            {
              case "apb":
                fwBoard = new TeensyFirmware(Enums.TeensyFirmwareBoardType.FW_BOARD_APB, this.firmwareReader);
                break;

              case "pmb":
                // The PCA picks the variant: "120060-02" maps to PMB and "120550-02" to PMB4.
                if (board.VersionInfo.Pca == "120060-02") fwBoard = new TeensyFirmware(Enums.TeensyFirmwareBoardType.FW_BOARD_PMB, this.firmwareReader);
                if (board.VersionInfo.Pca == "120550-02") fwBoard = new TeensyFirmware(Enums.TeensyFirmwareBoardType.FW_BOARD_PMB4, this.firmwareReader);
                break;

              case "mpb":
                if (board.VersionInfo.Pca == "120703-02") fwBoard = new TeensyFirmware(Enums.TeensyFirmwareBoardType.FW_BOARD_MPB2, this.firmwareReader);
                if (board.VersionInfo.Pca == "119330-02") fwBoard = new TeensyFirmware(Enums.TeensyFirmwareBoardType.FW_BOARD_MPB, this.firmwareReader);
                break;
            }

            // If the board exists, reports a valid pca, and the firmware is valid, do some comparison checks with
            // the old version and the new version to determine if an update is needed or not.
            if (fwBoard != null && fwBoard.IsValid)
            {
              // Recorded for every valid firmware, whether or not a flash follows.
              board.FirmwareRequiredVersion = fwBoard.Metadata.Version;

              // Check to see if we really need to update the firmware, if we even should check, or if a peculiar firmware update setting is in place (can be set in the app.config)
              if ((this.FirmwareUpdatePolicy == FirmwareUpdatePolicyType.UpdateIfNewer && board.VersionInfo.IsOlderThan(fwBoard.Metadata.Version)) ||
                (this.FirmwareUpdatePolicy == FirmwareUpdatePolicyType.UpdateIfDifferent && !board.VersionInfo.Equals(fwBoard.Metadata.Version)))
              {
                board.FirmwareUpdateRequired = true;
              }
              else
              {
                // Set explicitly so a board object reused from an earlier run carries no leftover
                // true value.
                board.FirmwareUpdateRequired = false;
              }
            }

            if (fwBoard == null)
            {
              // Reached for unmatched types or PCAs; VersionInfo is non-null here because of the
              // skip above.
              var fwMissingMessage = "Firmware for board " + board.DeviceType.ToLower() + " with PCA [" + board.VersionInfo.Pca + "] is missing";
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, "TeensyUpdate --> " + fwMissingMessage);
              this.onProgress(FlashProgressEventArgs.UpdateFailed(board, fwMissingMessage));
              continue;
            }

            if (!fwBoard.IsValid)
            {
              // ErrorDescription comes from TeensyFirmware and names the first reader failure.
              var fwInvalidMessage = "Firmware for board " + board.DeviceType.ToLower() + " is invalid (" + fwBoard.ErrorDescription + ")";
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, "TeensyUpdate --> " + fwInvalidMessage);
              this.onProgress(FlashProgressEventArgs.UpdateFailed(board, fwInvalidMessage));
              continue;
            }

            // The installed version comes from the board and the latest from the resource
            // metadata; both feed the progress events and logs.
            string installedFwVerString = board.VersionInfo.Version.ToString();
            string latestFwVerString = fwBoard.Metadata.Version;

            if (noUpdateOnlyCheck == true)
            {
              // Check-only mode reports the policy decision and stops here, even when forceUpdate
              // is set.
              this.onProgress(FlashProgressEventArgs.VersionCheckFinished(board, board.FirmwareUpdateRequired, installedFwVerString, latestFwVerString));
              continue;
            }

            // forceUpdate flashes regardless of policy, even when the versions match.
            if (forceUpdate || board.FirmwareUpdateRequired)
            {
              // The board is cast to ISerialDevice only to get its port name for log text.
              string portName = ((CommonLibrary.Devices.ISerialDevice)board).PortName;
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, this.className + methodName +
                string.Format("Teensy {0} board on {1} ({2} of {3}) will be updated from version {4} to {5}", board.DeviceType, portName, i, boards.Count, installedFwVerString, latestFwVerString));
              this.onProgress(FlashProgressEventArgs.ProcessStarted(board));

              TyCmdTeensyUpdater updater = new TyCmdTeensyUpdater();
              var flashSuccess = false;

              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.Major, "TeensyUpdate --> Closing " + portName + " before update begins.");
              try
              {
                // Closes the serial connection before flashing; a failing close is ignored and the
                // flash still goes ahead.
                board.Close("Beggining firmware update");
              }
              catch
              { }

              try
              {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.Major,
                  string.Format("TeensyUpdate --> Teensy {0} board ({1} of {2}) on {3} is updating to {4}...", board.DeviceType, i, boards.Count, ((CommonLibrary.Devices.ISerialDevice)board).PortName, latestFwVerString));
                // fwBoard gives the updater both BinaryContent and Metadata.
                updater.UpdateFirmware(board, fwBoard);
                flashSuccess = true;
              }
              catch (Exception exUpdate)
              {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventLevel.Low, "TeensyUpdate --> Exception caught - " + exUpdate.ToString());
                // A flash failure is handled here rather than by the outer catch, so the board
                // still goes through the reconnect below instead of being left closed.
                this.onProgress(FlashProgressEventArgs.UpdateError(board, exUpdate));
                flashSuccess = false;
              }

              if (flashSuccess)
              {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.Major,
                    string.Format("TeensyUpdate -->Teensy {0} board ({1} of {2})  on {3} successfully updated from version {4} to {5}", board.DeviceType, i, boards.Count, ((CommonLibrary.Devices.ISerialDevice)board).PortName, installedFwVerString, latestFwVerString));
                this.onProgress(FlashProgressEventArgs.BoardUpdated(board, installedFwVerString, latestFwVerString));
              }
              else
              {
                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventLevel.Major,
                    string.Format("TeensyUpdate --> Teensy {0} board ({1} of {2})  on {3} update failed because of an exception.", board.DeviceType, i, boards.Count, ((CommonLibrary.Devices.ISerialDevice)board).PortName));
              }

              // A successful flash leaves no update required; a failed one still needs it.
              board.FirmwareUpdateRequired = !flashSuccess;
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, "TeensyUpdate --> Teensy " + board.DeviceType + " board on " + ((CommonLibrary.Devices.ISerialDevice)board).PortName + " update finished. Reopening connection after 5 seconds");
              // Waits 5 seconds before reconnecting. A Connect failure falls to the outer catch
              // and is reported as UpdateError, possibly after BoardUpdated was already sent.
              System.Threading.Thread.Sleep(5000);
              board.Connect();
              if (i < boards.Count)
              {
                i++;
              }
            }
            else
            {
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventLevel.High, "TeensyUpdate --> Teensy " + board.DeviceType + " board on " + ((CommonLibrary.Devices.ISerialDevice)board).PortName + " update not required.");
              this.onProgress(FlashProgressEventArgs.UpdateNotRequired(board));
              continue;
            }
          }
          catch (Exception ex)
          {
            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventLevel.Low, "TeensyUpdate --> Exception caught - " + ex.ToString());
            // Catches anything raised for this board, including exceptions from event handlers and
            // Connect, then moves on to the next board.
            this.onProgress(FlashProgressEventArgs.UpdateError(board, ex));
          }
          finally
          {
            // Runs for every board reached, whatever path it took, including each continue.
            board.FirmwareUpdateAttempts++;
          }
        }
      }
      finally
      {
        // The flag is cleared before the monitor is released, so the next holder reads false.
        this.updateInProgress = false;
        System.Threading.Monitor.Exit(this.updateLockObject);
      }
    }

    private void onProgress(FlashProgressEventArgs args)
    {
      // Invoked on the current thread; with no subscribers nothing happens.
      this.FlashProgressChanged?.Invoke(this, args);
    }

    /// <summary>
    /// The empty check and the flag clearing share one lock with the flag test in
    /// EnqueueBoardUpdate, so no board is left queued with no loop running. Returns false only when
    /// the queue is empty, which ends the drain loop.
    /// </summary>
    private bool tryDequeueBoardUpdate(out TeensyDevice board)
    {
      lock (this.updateQueueLockObject)
      {
        if (this.boardUpdateQueue.TryDequeue(out board)) return true;
        this.processingBoardUpdateLoop = false;
        return false;
      }
    }

    #endregion Private Methods
  }
}
