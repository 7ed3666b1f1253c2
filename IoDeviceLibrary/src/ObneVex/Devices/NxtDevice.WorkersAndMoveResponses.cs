/*
 * Runs the pan-tilt controller's two maintenance jobs as background-worker handlers, checks motion
 * arguments against the device's limits, and registers and handles replies to move commands. The
 * firmware update uploads a file by FTP, makes it executable and reboots over telnet, then drops
 * and rebuilds the device connection. Its failures are thrown as exceptions whose messages are
 * MoxaFirmwareUpdateResultType names, and the completed handler parses them back into
 * firmwareUpdateResult. The file delete removes the drive configuration file over telnet, reboots,
 * reconnects and restores the serial number, then records its outcome in the same
 * firmwareUpdateResult field by calling its own completed handler. The move-response handlers set
 * MoveStatus when the commanded target differs from the known position, then poll with
 * GetPositionAndMoveStatus.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;

using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
    {
    public partial class NxtDevice : NxtBoardControlledDevice, PanTiltLibrary.Devices.IPanTiltDevice
        {
        #region Constructor and helpers.

            /// <summary>
            /// Worker body for a firmware update; e.Argument must be the local file path as a
            /// string. The steps run in a fixed order: rename the old remote file, upload, chmod,
            /// reboot, then reconnect. Each failing stage throws an exception whose message is one
            /// MoxaFirmwareUpdateResultType name, and the BackgroundWorker hands it to the
            /// completed handler as e.Error. On success, e.Result is set to Success.
            /// </summary>
            private void backgroundWorkerFirmwareUpdate_DoWork( object sender, System.ComponentModel.DoWorkEventArgs e )
                {
                string methodName = "::backgroundWorkerFirmwareUpdate_DoWork";
                Debugging.TRACE_EVENT( TraceEventType.Start, Debugging.TxStart,
                                       className + methodName + ": " + System.DateTime.Now.TimeOfDay.ToString() );

                TelnetConnection    telnetConnection    = null;
                string              localFilePath       = (string)e.Argument;
                // Takes the text after the last backslash. With no backslash, LastIndexOf returns
                // -1 and the +1 makes the start 0, so the whole path is kept. For example,
                // C:\fw\image gives image. Every branch below replaces this name with a fixed
                // constant, so it matters only for the Contains tests.
                string              remoteFileName      = localFilePath.Substring( localFilePath.LastIndexOf( '\\' ) + 1 );
                string              remoteDirectory     = "/home/atc/";

                // Picks the remote name and directory. The drive type is checked first, then the
                // uploaded file's name. Amc goes to /home/telvotec/, and Elmo and the unknown
                // fallback both go to /home/atc/. Because the Amc test comes first, an Elmo drive
                // given a file whose name contains the AMC constant still takes the Amc branch.
                if( ( PanTiltServoDrive == PanTiltLibrary.Devices.PanTiltServoDriveType.Amc )
                  || ( remoteFileName.ToLower().Contains( AMC_OPEN_FILE_DIALOG_FILE ) ) )
                    {
                    remoteFileName  = AMC_OPEN_FILE_DIALOG_FILE;
                    remoteDirectory = "/home/telvotec/";

                    }
                else if( ( PanTiltServoDrive == PanTiltLibrary.Devices.PanTiltServoDriveType.Elmo )
                    || ( remoteFileName.ToLower().Contains( ELMO_OPEN_FILE_DIALOG_FILE ) ) )
                    {
                    remoteFileName  = ELMO_OPEN_FILE_DIALOG_FILE;
                    remoteDirectory = "/home/atc/";
                    }
                else
                    {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TxWarning5,
                        className + methodName + ": Unable to determine the type of drives controlled by the pan-tilt. Defaulting to Elmo." );
                    remoteFileName  = ELMO_OPEN_FILE_DIALOG_FILE;
                    remoteDirectory = "/home/atc/";
                    }

                //  Do the file upload.

                FtpUpLoader ftpUploader = null;
                string      doingWhat;
                try
                    {
                    ftpUploader = new FtpUpLoader( RemoteIpAddress, remoteDirectory, MoxaLoginUsername, MoxaLoginPassword );

	                // The existing remote file is renamed with the current firmware revision as a
	                // suffix before the upload replaces it. A failed rename, for example when no
	                // such file exists yet, is only logged so that the upload still goes ahead.
	                try
	                    {
	                    ftpUploader.RenameTargetFile( remoteFileName, remoteFileName + "_" + this.FirmwareRevision );
	                    }
                    catch( Exception ex )
                        {
                        Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TxWarning5,
                            className + methodName + ": " + ex.ToString() );
                        }

                    ftpUploader.LocalFilePath   = localFilePath;
                    ftpUploader.RemoteFileName  = remoteFileName;

                    doingWhat = ": local file path=" + ftpUploader.LocalFilePath + ", remote file path=" + ftpUploader.RemoteDirectory + ftpUploader.RemoteFileName;
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + doingWhat );

                    ftpUploader.UpLoad( FileTransferOption.Abort );

                    doingWhat = ": ftp complete.";
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + doingWhat );
                    }
                catch( Exception ex )
                    {
                    // The uploader may be null here if its constructor threw. The message records
                    // that case separately so the null uploader is never dereferenced.
                    if( ftpUploader != null )
                        {
                        doingWhat = ": ftp error: FtpUploader: " +  ftpUploader.ToString() + ", Exception: " + ex.ToString();
                        ftpUploader.Dispose();
                        ftpUploader = null;
                        }
                    else
                        {
                        doingWhat = ": ftp error: FtpUploader: null, Exception: " + ex.ToString();
                        }
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TxError2,
                        className + methodName + doingWhat );

                    // The message text is an enum name on purpose:
                    // backgroundWorkerFirmwareUpdate_RunWorkerCompleted parses e.Error.Message
                    // back into MoxaFirmwareUpdateResultType.
                    throw new System.Exception( NxtDevice.MoxaFirmwareUpdateResultType.File_transfer_failure.ToString() );
                    }


                //  Do the Remote Reboot

                try
                    {
                    doingWhat = ": telnet: " + RemoteIpAddress + ":" + TelnetPort.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + doingWhat );

                    telnetConnection = new TelnetConnection( RemoteIpAddress, TelnetPort );
                    // The telnet login uses the same Moxa credentials as the FTP upload.
                    string response = telnetConnection.Login( MoxaLoginUsername, MoxaLoginPassword, 200 );

                    doingWhat = ": telnet login complete: " + response;
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + doingWhat );

                    // The chmod path is read from ftpUploader, which is still non-null here. The
                    // only place it is disposed before this point is the FTP catch, and that catch
                    // always rethrows.
                    doingWhat   = "chmod 755 " + ftpUploader.RemoteDirectory + ftpUploader.RemoteFileName;
                    telnetConnection.WriteLine( doingWhat );

                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + ": Command sent: " + doingWhat );


                    //  Wait a little while for the echo of the keyboard input to come in, then reboot.

                    Thread.Sleep( 1000 );
                    // The reboot is sent only after the pause above, so the chmod command has been
                    // echoed and run first. After Close, this telnet session is not used again.
                    telnetConnection.Reboot();
                    telnetConnection.Close();

                    doingWhat = ": telnet reboot and close complete.";
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + doingWhat );
                    }
                catch( Exception ex )
                    {
                    doingWhat = ": telnet error - " + ex.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TxError2,
                        className + methodName + doingWhat );
                    if( ftpUploader != null )
                        {
                        ftpUploader.Dispose();
                        ftpUploader = null;
                        }
                    throw new System.Exception( NxtDevice.MoxaFirmwareUpdateResultType.Telnet_failure.ToString() );
                    }

                // The uploader is disposed on the success path here. Each failure path disposes it
                // in its own catch before throwing.
                if( ftpUploader != null )
                    {
                    ftpUploader.Dispose();
                    ftpUploader = null;
                    }

                //  Reconnect.

                this.CloseConnection( "firmware update" );
                // The old connection is closed before the reboot wait so that Connect starts
                // fresh. MOXA_BOOTUP_TIME gives the device time to come back before the first
                // attempt.
                Thread.Sleep( MOXA_BOOTUP_TIME );

                // Up to three Connect attempts are made, with no delay between them, and the loop
                // stops at the first success. Failures are only logged, so the NotConnected check
                // after the loop decides the outcome.
                for( int retries = 0; retries < 3; ++retries )
                    {
                    try
                        {
                        this.Connect();
                        Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                            className + methodName + ": Connect succeeded. Attempt " + retries.ToString() + "." );
                        break;
                        }
                    catch( Exception ex )
                        {
                        Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TxWarning5,
                            className + methodName + ": Reconnect failed. Attempt " + ( retries + 1 ).ToString()
                            + ". Exception: " + ex.ToString() );
                        }
                    }

                // If all three attempts failed, the device is still unreachable, and that becomes
                // Reconnect_failure.
                if( NotConnected )
                    {
                    throw new System.Exception( NxtDevice.MoxaFirmwareUpdateResultType.Reconnect_failure.ToString() );
                    }


                // If e.Cancel is set, it is turned into a thrown Unknown_failure. The completed
                // handler therefore sees it through e.Error rather than through e.Cancelled.
                if( e.Cancel )
                    {
                    throw new System.Exception( NxtDevice.MoxaFirmwareUpdateResultType.Unknown_failure.ToString() );
                    }
                else
                    {
                    // Success is the only value ever placed in e.Result by this worker. The
                    // completed handler casts e.Result back to the enum.
                    e.Result = NxtDevice.MoxaFirmwareUpdateResultType.Success;
                    e.Cancel = false;
                    }
                }

            /// <summary>
            /// Maps the firmware worker's outcome onto firmwareUpdateResult. An error message that
            /// parses as an enum name is stored, for example "Telnet_failure" becomes
            /// Telnet_failure. A message that does not parse, such as one from an exception thrown
            /// before the first try block, leaves firmwareUpdateResult unchanged.
            /// </summary>
            private void backgroundWorkerFirmwareUpdate_RunWorkerCompleted( object sender, System.ComponentModel.RunWorkerCompletedEventArgs e )
                {
                string methodName = "::backgroundWorkerFirmwareUpdate_RunWorkerCompleted";

                Debugging.TRACE_EVENT( TraceEventType.Stop, Debugging.TxStop,
                    className + methodName + ": " + System.DateTime.Now.TimeOfDay.ToString() );

                if( e.Error != null )
                    {
                    MoxaFirmwareUpdateResultType tryIt = MoxaFirmwareUpdateResultType.Unknown_failure;
                    if( Enum.TryParse( e.Error.Message, out tryIt ) )
                        {
                        firmwareUpdateResult = tryIt;
                        }
                    }
                else if( e.Cancelled )
                    {
                    // Cancellation reported by the worker itself is recorded as Unknown_failure.
                    firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;
                    }
                else
                    firmwareUpdateResult = (MoxaFirmwareUpdateResultType)e.Result;
                }

            #region To delete files.

            /// <summary>
            /// Worker body that deletes the drive's configuration file on the device, reboots it
            /// and reconnects. Unlike the firmware worker, it never throws. Every exit sets
            /// e.Result and passes it to backgroundWorkerFileDelete_RunWorkerCompleted directly,
            /// always with a cancelled flag of false, so firmwareUpdateResult is always written.
            /// </summary>
            private void backgroundWorkerFileDelete_DoWork( object sender, System.ComponentModel.DoWorkEventArgs e )
                {
                string methodName = "::backgroundWorkerFileDelete_DoWork";
                Debugging.TRACE_EVENT( TraceEventType.Start, Debugging.TxStart,
                                       className + methodName + ": " + System.DateTime.Now.TimeOfDay.ToString() );
                TelnetConnection    telnetConnection    = null;
                // The serial number is captured before the configuration file is removed and the
                // device rebooted. SetMachineSerialNumber writes it back once the connection is
                // rebuilt.
                string              serialNumber        = this.SerialNumber;
                // The default is the Elmo file. Only an Amc drive switches to the telvotec file,
                // and an unknown drive type falls back to Elmo with a warning.
                string              deleteFile          = "/home/atc/atcptsscfg.dat";

                if( this.PanTiltServoDrive == PanTiltLibrary.Devices.PanTiltServoDriveType.Amc )
                    {
                    deleteFile = "/home/telvotec/rxdcfg.dat";
                    }
                else if ( this.PanTiltServoDrive == PanTiltLibrary.Devices.PanTiltServoDriveType.Elmo )
                    {
                    deleteFile = "/home/atc/atcptsscfg.dat";
                    }
                else
                    {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TxWarning5,
                        className + methodName + ": Unable to determine the type of drives controlled by the pan-tilt. Defaulting to Elmo." );
                    deleteFile = "/home/atc/atcptsscfg.dat";
                    }


                //  Do the Telnet Reboot

                try
                    {
                    string response = ": telnet: " + this.RemoteIpAddress + ":" + this.TelnetPort;
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + response );
                    telnetConnection = new TelnetConnection( RemoteIpAddress, TelnetPort );
                    response = telnetConnection.Login( MoxaLoginUsername, MoxaLoginPassword, 200 );

                    response = ": telnet login complete: " + response;
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + response );

                    // The rm command goes to the shell of the logged-in telnet session. The read
                    // after the pause captures whatever the device echoed back, and that output is
                    // only traced.
                    response   = "rm " + deleteFile;
                    telnetConnection.WriteLine( response );

                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + ": Command sent: " + response );


                    //  Wait a little while for the echo of the keyboard input to come in, then reboot.

                    Thread.Sleep( 1000 );
                    response = telnetConnection.Read();
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + ": Read: " + response );

                    telnetConnection.Reboot();
                    telnetConnection.Close();

                    response = ": telnet reboot and close complete.";
                    Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                        className + methodName + response );
                    }
                catch( Exception ex )
                    {
                    string response = ": telnet error - " + ex.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TxError2,
                        className + methodName + response );

                    // A telnet failure stops the job before the reconnect stage, so
                    // CloseConnection is not called on this path.
                    e.Result    = NxtDevice.MoxaFirmwareUpdateResultType.Telnet_failure;
                    e.Cancel    = true;
                    // The completed handler is invoked directly with cancelled=false, so it stores
                    // e.Result even though e.Cancel was just set to true.
                    this.backgroundWorkerFileDelete_RunWorkerCompleted( this, 
                        new System.ComponentModel.RunWorkerCompletedEventArgs( e.Result, null, false ) );
                    return;
                    }


                //  Reconnect.

                this.CloseConnection( "file delete" );
                // The reconnect sequence is the same as in the firmware worker: close, wait
                // MOXA_BOOTUP_TIME, then try Connect up to three times.
                Thread.Sleep( MOXA_BOOTUP_TIME );

                for( int retries = 0; retries < 3; ++retries )
                    {
                    try
                        {
                        this.Connect();
                        Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                            className + methodName + ": Connect succeeded. Attempt " + retries.ToString() + "." );
                        break;
                        }
                    catch( Exception ex )
                        {
                        Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TxWarning5,
                            className + methodName + ": Reconnect failed. Attempt " + ( retries + 1 ).ToString()
                            + ". Exception: " + ex.ToString() );
                        }
                    }

                // A failed reconnect skips SetMachineSerialNumber, because there is no connection
                // to send it on.
                if( NotConnected )
                    {
                    e.Result    = NxtDevice.MoxaFirmwareUpdateResultType.Reconnect_failure;
                    e.Cancel    = true;
                    this.backgroundWorkerFileDelete_RunWorkerCompleted( this, 
                        new System.ComponentModel.RunWorkerCompletedEventArgs( e.Result, null, false ) );
                    return;
                    }
                else if( e.Cancel )
                    {
                    // This branch does not set e.Cancel, so the flag keeps whatever value it
                    // already had. The direct call below still passes cancelled=false, so
                    // Unknown_failure is recorded.
                    e.Result    = NxtDevice.MoxaFirmwareUpdateResultType.Unknown_failure;
                    this.backgroundWorkerFileDelete_RunWorkerCompleted( this, 
                        new System.ComponentModel.RunWorkerCompletedEventArgs( e.Result, null, false ) );
                    return;
                    }
                else
                    {
                    // This restores the serial number read before the delete, and runs only after
                    // a successful reconnect.
                    this.SetMachineSerialNumber( serialNumber );
                    e.Result = NxtDevice.MoxaFirmwareUpdateResultType.Success;
                    e.Cancel = false;
                    this.backgroundWorkerFileDelete_RunWorkerCompleted( this, 
                        new System.ComponentModel.RunWorkerCompletedEventArgs( e.Result, null, e.Cancel ) );
                    }
                }

            /// <summary>
            /// Records the file-delete outcome. When e.Cancelled is true, it returns without
            /// touching firmwareUpdateResult. Otherwise it requires e.Result to hold a boxed
            /// MoxaFirmwareUpdateResultType, and the cast throws if it does not.
            /// </summary>
            private void backgroundWorkerFileDelete_RunWorkerCompleted( object sender, System.ComponentModel.RunWorkerCompletedEventArgs e )
                {
                string methodName = "::backgroundWorkerFileDelete_RunWorkerCompleted";

                Debugging.TRACE_EVENT( TraceEventType.Stop, Debugging.TxStop,
                    className + methodName + ": " + System.DateTime.Now.TimeOfDay.ToString() );

                if( e.Cancelled )
                    {
                    return;
                    }
                firmwareUpdateResult = (MoxaFirmwareUpdateResultType)e.Result;
                }

            #endregion To delete files.

            /// <summary>
            /// Runs when the limit-switch test timer fires. The timer is stopped first so that each
            /// start produces at most one status read from this handler. ReadLimitsTestStatus is
            /// called before QueryStatus.
            /// </summary>
            void limitSwitchTestTimer_Elapsed( object sender, ElapsedEventArgs e )
                {
                string methodName   = "::limitSwitchTestTimer_Elapsed";

                Debugging.TRACE_EVENT( TraceEventType.Stop, Debugging.TxStop,
                    className + methodName + ": " + System.DateTime.Now.TimeOfDay.ToString() );

                // This stops the timer inside its own Elapsed handler, so later ticks must come
                // from an explicit restart elsewhere.
                limitSwitchTestTimer.Stop();
                this.ReadLimitsTestStatus();
                this.QueryStatus();
                }

            /// <summary>
            /// Marks the limits test as not running before stopping the timer. The status is
            /// therefore reset even when the timer is null or already disabled.
            /// </summary>
            private void stopLimitsTest()
                {
                string methodName   = "::stopLimitsTest";

                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                    className + methodName );

                this.LimitsTestStatus   = LimitSwitchTestStatusType.Not_running;
                // The null check allows this to be called before the timer has ever been created.
                if( (limitSwitchTestTimer != null) && (limitSwitchTestTimer.Enabled) )
                    {
                    Debugging.TRACE_EVENT( TraceEventType.Stop, Debugging.TxStop,
                        className + methodName + ": " + System.DateTime.Now.TimeOfDay.ToString() );

                    limitSwitchTestTimer.Stop();
                    limitSwitchTestTimer.Enabled    = false;
                    }
                }

            #region Assertions.

            /// <summary>
            /// Checks a target position against the soft limits and throws
            /// ArgumentOutOfRangeException at the first bound crossed, so only one violation is
            /// reported. Clockwise is the upper pan bound and Counterclockwise the lower, and Up
            /// and Down bound tilt the same way. For example, with Clockwise at 170, pan 175 throws
            /// "exceeds soft limit: 170". A value exactly on a limit passes.
            /// </summary>
            private void assertCoordinates( float pan, float tilt )
                {
                string methodName = "::assertCoordinates";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                // SoftLimits is indexed by AxisDirectionType, so the array must hold an entry at each
                // of Clockwise, Counterclockwise, Up and Down before any coordinate is checked.
                if( pan > (float)this.SoftLimits[(int)AxisDirectionType.Clockwise].AngleFloat )
                    {
                    throw new ArgumentOutOfRangeException( "pan angle (" + pan.ToString()
                        + ") exceeds soft limit: " + this.SoftLimits[(int)AxisDirectionType.Clockwise].AngleFloat.ToString() );
                    }
                else if( pan < (float)this.SoftLimits[(int)AxisDirectionType.Counterclockwise].AngleFloat )
                    {
                    throw new ArgumentOutOfRangeException( "pan angle (" + pan.ToString()
                        + ") exceeds soft limit: " + this.SoftLimits[(int)AxisDirectionType.Counterclockwise].AngleFloat.ToString() );
                    }
                else if( tilt > (float)this.SoftLimits[(int)AxisDirectionType.Up].AngleFloat )
                    {
                    throw new ArgumentOutOfRangeException( "tilt angle (" + tilt.ToString()
                        + ") exceeds soft limit: " + this.SoftLimits[(int)AxisDirectionType.Up].AngleFloat.ToString() );
                    }
                else if( tilt < (float)this.SoftLimits[(int)AxisDirectionType.Down].AngleFloat )
                    {
                    throw new ArgumentOutOfRangeException( "tilt angle (" + tilt.ToString()
                        + ") exceeds soft limit: " + this.SoftLimits[(int)AxisDirectionType.Down].AngleFloat.ToString() );
                    }
                }

            /// <summary>
            /// Speed check that throws ArgumentOutOfRangeException when a value exceeds
            /// SpeedMaximum. Pan is tested before tilt, so a call with both out of range reports
            /// only pan.
            /// </summary>
            private void assertSpeeds( float pan, float tilt )
                {
                string methodName = "::assertSpeeds";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                // Pan is compared by magnitude, so a negative value is held to the same maximum.
                // For example, with a maximum of 40, pan -50 has absPan 50 and throws. The message
                // quotes the signed -50.
                float absPan    = Math.Abs( pan );
                if( absPan > this.SpeedMaximum.Pan )
                    {
                    throw new ArgumentOutOfRangeException( "pan speed (" + pan.ToString()
                        + ") exceeds absolute maximum: " + this.SpeedMaximum.Pan.ToString() );
                    }

                float absTilt   = Math.Abs( tilt );
                // Tilt is compared by magnitude.
                if( absTilt > this.SpeedMaximum.Tilt )
                    {
                    throw new ArgumentOutOfRangeException( "tilt speed (" + tilt.ToString()
                        + ") exceeds absolute maximum: " + this.SpeedMaximum.Tilt.ToString() );
                    }
                }

            /// <summary>
            /// Acceleration check against AccelerationMaximum, throwing
            /// ArgumentOutOfRangeException. Pan is tested first, so a call where both values are
            /// over the limit reports only pan.
            /// </summary>
            private void assertAccelerations( float pan, float tilt )
                {
                string methodName = "::assertAccelerations";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                // Pan acceleration is compared by magnitude. For example, with a maximum of 10,
                // -12 gives 12 and throws.
                float absPan    = Math.Abs( pan );
                if( absPan > this.AccelerationMaximum.Pan )
                    {
                    throw new ArgumentOutOfRangeException( "pan acceleration (" + pan.ToString()
                        + ") exceeds absolute maximum: " + this.AccelerationMaximum.Pan.ToString() );
                    }

                float absTilt   = Math.Abs( tilt );
                if( tilt > this.AccelerationMaximum.Tilt )
                    {
                    throw new ArgumentOutOfRangeException( "tilt acceleration (" + tilt.ToString()
                        + ") exceeds absolute maximum: " + this.AccelerationMaximum.Tilt.ToString() );
                    }
                }

            /// <summary>
            /// Deceleration check against DecelerationMaximum, laid out the same way as the
            /// acceleration check. Pan is tested first.
            /// </summary>
            private void assertDecelerations( float pan, float tilt )
                {
                string methodName = "::assertDeccelerations";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                // Pan deceleration is compared by magnitude, so -12 against a maximum of 10
                // throws.
                float absPan    = Math.Abs( pan );
                if( absPan > this.DecelerationMaximum.Pan )
                    {
                    throw new ArgumentOutOfRangeException( "pan decceleration (" + pan.ToString()
                        + ") exceeds absolute maximum: " + this.DecelerationMaximum.Pan.ToString() );
                    }

                float absTilt   = Math.Abs( tilt );
                if( tilt > this.DecelerationMaximum.Tilt )
                    {
                    throw new ArgumentOutOfRangeException( "tilt decceleration (" + tilt.ToString()
                        + ") exceeds absolute maximum: " + this.DecelerationMaximum.Tilt.ToString() );
                    }
                }

            #endregion Assertions.

        #endregion Constructor and helpers.

        #region Update my data.

            /// <summary>
            /// Builds the table that routes each device reply to its handler, keyed by the integer
            /// value of the MoxaCommandTypeEnum member. The base class registrations run first,
            /// then this class adds one handler per command type. Each handler receives the sender
            /// endpoint, the raw response and the command it answers.
            /// </summary>
            protected override void InitializeResponseHandlers()
                {
                string methodName = "::InitializeResponseHandlers";

                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                // Calling the base first keeps its handlers registered before the device-specific
                // ones are added.
                base.InitializeResponseHandlers();

                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.Jog ),
                    this.processJogResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.MoveToCoordinates ),
                    this.processMoveToCoordinatesResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.MoveToSetpoint ),
                    this.processMoveToSetpointResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.MoveIncrementallyByAngles ),
                    this.processMoveIncrementallyByAnglesResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.MoveToSetpointHome ),
                    this.processMoveToSetpointHomeResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.MoveToMachineCenter ),
                    this.processMoveToMachineCenterResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SavePresentPositionToSetpoint ),
                    this.processSavePresentPositionToSetpointResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SaveCoordinatesToSetpoint ),
                    this.processSaveCoordinatesToSetpointResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SavePresentPositionAsSoftLimit ),
                    this.processSavePresentPositionAsSoftLimitResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SavePresentPositionAsOffsetCenter ),
                    this.processSavePresentPositionAsOffsetCenterResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.OffsetOriginOfUserCoordinatesIncrementallyByEnteredAngles ),
                    this.processOffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SaveEnteredValueToSoftLimit ),
                    this.processSaveEnteredValueToSoftLimitResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadSoftLimit ),
                    this.processReadSoftLimitResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadSetpointCoordinates ),
                    this.processReadSetpointCoordinatesResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadOffsetAngle ),
                    this.processReadOffsetAngleResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadInvertedStatus ),
                    this.processReadInvertedStatusResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetPositionAndMoveStatus ),
                    this.processGetPositionAndMoveStatusResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetMachineStatus ),
                    this.processGetMachineStatusResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetMachineSerialNumberAndFirmwareRevision ),
                    this.processGetMachineSerialNumberAndFirmwareRevisionResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetMachineSerialNumber ),
                    this.processSetMachineSerialNumberResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.PerformResetAndSelfTest ),
                    this.processPerformResetAndSelfTestResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetMachineSpeedLimits ),
                    this.processSetMachineSpeedLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetMachineAccelerationLimits ),
                    this.processSetMachineAccelerationLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadMachineName ),
                    this.processReadMachineNameResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadMachineSpeedLimits ),
                    this.processReadMachineSpeedLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadMachineAccelerationLimits ),
                    this.processReadMachineAccelerationLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetDriveDetailStatus ),
                    this.processGetDriveDetailStatusResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadMachineDecelerationLimits ),
                    this.processReadMachineDecelerationLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetMachineDecelerationLimits ),
                    this.processSetMachineDecelerationLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetPanAndTiltAxisInversion ),
                    this.processSetPanAndTiltAxisInversionResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ClearOffsetCenter ),
                    this.processClearOffsetCenterResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SendRawElmoString ),
                    this.processSendRawElmoStringResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetAllSetpoints ),
                    this.processGetAllSetpointsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetAllSoftLimits ),
                    this.processGetAllSoftLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetStatus ),
                    this.processGetStatusResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ClearAllSetpoints ),
                    this.processClearAllSetpointsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ClearAllSoftLimits ),
                    this.processClearAllSoftLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ImmediateStop ),
                    this.processImmediateStopResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.MotorState ),
                    this.processMotorStateResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.BrakeState ),
                    this.processBrakeStateResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.FindLimits ),
                    this.processFindLimitsResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadLimitsTestStatus ),
                    this.processReadLimitsTestStatusResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetPelcoPort ),
                    this.processSetPelcoPortResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetPelcoPort ),
                    this.processGetPelcoPortResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SendRawAmcString ),
                    this.processSendRawAmcStringResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.GetExtendedVersionInformation ),
                    this.processGetExtendedVersionInformationResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SavePresentPositionAsFactoryOrigin ),
                    this.processSavePresentPositionAsFactoryOriginResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.SetFactoryOrigin ),
                    this.processSetFactoryOriginResponse );
                this.AddResponseHandler( (int)( MoxaCommandTypeEnum.ReadFactoryOrigin ),
                    this.processReadFactoryOriginResponse );
                }

            /// <summary>
            /// Handles a jog reply. It decodes the reply using MachineSpeedLimits, stores the
            /// result in Jog, and flags motion only for a nonzero jog. It always ends by polling
            /// position and move status.
            /// </summary>
            private void processJogResponse( IPEndPoint remoteIpEndPoint,
                                             MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processJogCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                // The reply is decoded with the speed limits passed in.
                JogResponse jogResponse = new JogResponse( response, MachineSpeedLimits );

                this.Jog = jogResponse.Jog;
                string trace = ": JogResponse: Jog: " + this.Jog.ToString();
                Debugging.TRACE_EVENT( TraceEventType.Critical, Debugging.TxCriticalEvent,
                                       className + methodName + trace );

                // A jog of zero on both axes leaves MoveStatus as it was; this branch does not
                // clear it. Any nonzero axis, for example Pan 0 and Tilt 5, sets MoveStatus to
                // true.
                if( ( this.Jog.Pan == 0L )
                  && ( this.Jog.Tilt == 0L ) )
                    {
                    }
                else
                    {
                    this.MoveStatus = true;
                    }

                // Each move handler ends with this poll, so the device's reported status settles
                // MoveStatus after the local guess.
                this.GetPositionAndMoveStatus();
                }

            /// <summary>
            /// Handles a move-to-coordinates reply. It compares the raw target echoed in the reply
            /// with OffsetCoordinatesRaw, the raw current position. For example, a target equal to
            /// the current raw pan and tilt leaves MoveStatus alone, because nothing needs to move.
            /// </summary>
            private void processMoveToCoordinatesResponse( IPEndPoint remoteIpEndPoint,
                                                           MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processMoveToCoordinatesCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                MoveToCoordinatesResponse moveToCoordinatesResponse = new MoveToCoordinatesResponse( response );
                if( ( moveToCoordinatesResponse.RawPan != this.OffsetCoordinatesRaw.Pan )
                  || ( moveToCoordinatesResponse.RawTilt != this.OffsetCoordinatesRaw.Tilt ) )
                    {
                    this.MoveStatus = true;
                    }

                this.GetPositionAndMoveStatus();
                }

            /// <summary>
            /// Handles a move-to-setpoint reply. The setpoint number from the reply indexes
            /// Setpoints, so Setpoints must hold an entry at that index. The stored setpoint is
            /// compared with OffsetCoordinates, which are not the raw values.
            /// </summary>
            private void processMoveToSetpointResponse( IPEndPoint remoteIpEndPoint,
                                                           MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processMoveToSetpointCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                MoveToSetpointResponse moveToSetpointResponse = new MoveToSetpointResponse( response );
                if( ( this.Setpoints[moveToSetpointResponse.Setpoint].Pan != this.OffsetCoordinates.Pan )
                  || ( this.Setpoints[moveToSetpointResponse.Setpoint].Tilt != this.OffsetCoordinates.Tilt ) )
                    {
                    this.MoveStatus = true;
                    }

                this.GetPositionAndMoveStatus();
                }

            /// <summary>
            /// Handles an incremental move reply. Like the move-to-coordinates handler, it compares
            /// the reply's raw pan and tilt with OffsetCoordinatesRaw and sets MoveStatus only when
            /// either differs.
            /// </summary>
            private void processMoveIncrementallyByAnglesResponse( IPEndPoint remoteIpEndPoint,
                                                           MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processMoveIncrementallyByAnglesCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                MoveIncrementallyByAnglesResponse moveIncrementallyByAnglesResponse = new MoveIncrementallyByAnglesResponse( response );
                if( ( moveIncrementallyByAnglesResponse.RawPan != this.OffsetCoordinatesRaw.Pan )
                  || ( moveIncrementallyByAnglesResponse.RawTilt != this.OffsetCoordinatesRaw.Tilt ) )
                    {
                    this.MoveStatus = true;
                    }

                this.GetPositionAndMoveStatus();
                }

            /// <summary>
            /// Handles a home move reply. Home is Setpoints[0], so that entry must exist. The
            /// decoded reply's fields are not read; only the stored home setpoint is compared with
            /// the current position.
            /// </summary>
            private void processMoveToSetpointHomeResponse( IPEndPoint remoteIpEndPoint,
                                                           MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processMoveToSetpointHomeCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                MoveToSetpointHomeResponse moveToSetpointHomeResponse = new MoveToSetpointHomeResponse( response );
                if( ( this.Setpoints[0].Pan != this.OffsetCoordinates.Pan )
                  || ( this.Setpoints[0].Tilt != this.OffsetCoordinates.Tilt ) )
                    {
                    this.MoveStatus = true;
                    }

                this.GetPositionAndMoveStatus();
                }

            /// <summary>
            /// Handles a move-to-center reply. The current position is truncated to int and
            /// compared with 0. For example, pan 0.4 truncates to 0, so a position within one unit
            /// of center on both axes is treated as already there, and no move is flagged.
            /// </summary>
            private void processMoveToMachineCenterResponse( IPEndPoint remoteIpEndPoint,
                                                           MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processMoveToMachineCenterCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                if( ( (int)this.OffsetCoordinates.Pan != 0 )
                  || ( (int)this.OffsetCoordinates.Tilt != 0 ) )
                    {
                    this.MoveStatus = true;
                    }

                this.GetPositionAndMoveStatus();

                // A move-to-center reply is the point where a defaults restore counts as finished.
                // The restoringDefaults flag is cleared and the completion is traced.
                if( this.restoringDefaults )
                    {
                    this.restoringDefaults  = false;
                    Debugging.TRACE_EVENT( TraceEventType.Stop, Debugging.TxStop,
                        EndpointDescription + ": defaults restored." );
                    }
                }

            /// <summary>
            /// Handles a reply confirming that the present position was saved to a setpoint. It
            /// does not update Setpoints from this reply. Instead it follows with
            /// ReadSetpointCoordinates for the same setpoint number that the reply reports.
            /// </summary>
            private void processSavePresentPositionToSetpointResponse( IPEndPoint remoteIpEndPoint,
                                                           MoxaResponse response, MoxaCommand command )
                {
                string methodName = "::processSavePresentPositionToSetpointCommand";
                Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TxMethodEnter,
                                       className + methodName );

                SavePresentPositionToSetpointResponse savePresentPositionToSetpointResponse = new SavePresentPositionToSetpointResponse( response );
                this.ReadSetpointCoordinates( savePresentPositionToSetpointResponse.Setpoint );
                }

            #endregion Update my data.
        }
    }
