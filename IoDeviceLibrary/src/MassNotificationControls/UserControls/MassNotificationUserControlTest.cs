/*
 * A Windows Forms panel with two buttons runs an amplifier driver self test or a sensor
 * calibration on a mass-notification device, each on a BackgroundWorker while a modal progress
 * dialog is shown. Each click handler starts its worker and then blocks in ShowDialog. The
 * worker's completion handler closes the dialog and reports the result, and the dialog's closing
 * handlers cancel or release whichever worker is still held. The dialog and both worker fields are
 * shared across click, dialog and worker events. DoWork runs on a pool thread and polls
 * MassNotifier status flags in 100 ms steps. Device property changes switch the buttons on or off
 * and update the progress text during a self test.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;
using CommonControls;
using CommonControls.Forms;
using CommonControls.UserControls;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// ComVisible(false) keeps this class hidden from COM clients even when its assembly is exposed
    /// to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlTest : MassNotificationUserControl
    {
        /// <summary>
        /// Serves as the prefix of every trace message and as the control's Name set in
        /// InitializeComponent.
        /// </summary>
        private const string className = "MassNotificationUserControlTest";
        /// <summary>
        /// One progress dialog is shared by the self-test and calibration flows. Each click closes
        /// and disposes any dialog still held before it creates its own.
        /// </summary>
        private DialogProgress dialogProgress;
        /// <summary>
        /// A new worker is created on each self-test click. The field is set to null once the
        /// worker is disposed, so the dialog handlers and Dispose can tell whether one is still
        /// held.
        /// </summary>
        private BackgroundWorker backgroundWorkerDiagnostics;
        /// <summary>
        /// The calibration worker is released only by the dialog's FormClosed handler, and only
        /// when no diagnostics worker is held, or by Dispose.
        /// </summary>
        private BackgroundWorker backgroundWorkerCalibration;
        private Button buttonRunDriverSelfTest;
        private Button buttonCalibrateSensor;

        /// <summary>
        /// Hidden serialization keeps the designer from writing a value for this property into
        /// InitializeComponent, and Browsable(false) keeps it off the property grid.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public ITelvotecMassNotificationIoDevice TelvotecMnsDeviceGen2
        {
            // This returns null when Device is not an ITelvotecMassNotificationIoDevice, and every
            // caller treats null as "no device".
            get
            {
                return Device as ITelvotecMassNotificationIoDevice;
            }

            set
            {
                // The value is stored in the base Device property, so the getter returns it only
                // while it implements the expected interface.
                Device = value;
            }
        }

        private IContainer components = null;

        public MassNotificationUserControlTest()
        {
            string nameSpace = "::MassNotificationUserControlTest";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // initializeLocale must run after InitializeComponent because it writes to the buttons
            // created there, replacing their designer text.
            InitializeComponent();
            initializeLocale();
        }

        public override void Disable()
        {
            string nameSpace = "::Disable";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // The call is forwarded only to children of PanelMain that implement IUserControlBase,
            // and other children are left as they are.
            foreach( Control c in PanelMain.Controls )
            {
                if( c is IUserControlBase )
                {
                    ( (IUserControlBase) c ).Disable();
                }
            }
        }

        public override void Enable()
        {
            string nameSpace = "::Enable";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            foreach( Control c in PanelMain.Controls )
            {
                if( c is IUserControlBase )
                {
                    // The calibration button is skipped, so Enable never turns it on. Its state
                    // comes only from HandleDevicePropertyChanged, and InitializeComponent creates
                    // it disabled.
                    if( c == buttonCalibrateSensor )
                        continue;

                    ( (IUserControlBase) c ).Enable();
                }
            }
        }

        protected override void HandleDevicePropertyChanged( string propertyName )
        {
            string nameSpace = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            updateControlVisibleStates();

            base.HandleDevicePropertyChanged( propertyName );

            // Both buttons are switched off when there is no typed device, when the device is not
            // connected, or when the status reports a data acquisition module fault.
            if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected || MassNotifier.Status.DeviceFaults.DataAcquisitionModule )
            {
                SetControlEnableState( buttonRunDriverSelfTest, false );
                SetControlEnableState( buttonCalibrateSensor, false );
            }
            else
            {
                SetControlEnableState( buttonRunDriverSelfTest, true );
                SetControlEnableState( buttonCalibrateSensor, true );

				// The progress text is touched only on DigitalOutputs changes, and only while a
				// self-test dialog exists and its worker is busy.
				if( propertyName == "DigitalOutputs" )
				{
					if( dialogProgress != null && backgroundWorkerDiagnostics != null && backgroundWorkerDiagnostics.IsBusy == true )
					{
						// The self-test outputs of the amplifiers sit at consecutive indexes
						// starting at Amp1DriverSelfTest, and the first one that is set wins.
						// Example: with four amplifiers and only index Amp1DriverSelfTest+2 true,
						// the loop stops at i=2 and shows "amp 3".
						for( ushort i = 0; i < MassNotifier.StatusDetails.AmplifierCount; i++ )
						{
							if( TelvotecMnsDeviceGen2.DigitalOutputs[( (int) DigitalIoIndexGen2.Amp1DriverSelfTest + i )] == true )
							{
								dialogProgress.UpdateText( "Diagnostics Active: amp " + ( i + 1 ).ToString() );
								break;
							}
						}
					}
				}
			}
		}

		protected override void OnLoad( System.EventArgs e )
        {
            string nameSpace = "::OnLoad";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // base.OnLoad raises the Load event before the visible states are updated.
            base.OnLoad( e );

            updateControlVisibleStates();
        }

        private void initializeLocale()
        {
            // The button captions are looked up by resource key, overwriting the captions set in
            // InitializeComponent.
            buttonRunDriverSelfTest.Text = StringResourceManager.GetString( "StringRunDriverSelfTest" );
            buttonCalibrateSensor.Text = StringResourceManager.GetString( "StringCalibrateSensor" );
        }

        private void updateControlVisibleStates()
        {
            string nameSpace = "::updateControlVisibleStates";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            this.SuspendLayout();


            this.ResumeLayout();
        }

        private void buttonRunDriverSelfTest_Click( object sender, EventArgs e )
        {
            string nameSpace = "::buttonRunDriverSelfTest_Click";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // A click with no connected device returns silently.
            if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected )
                return;

            // The device's own DiagnosticsActive flag is checked, so a run started elsewhere also
            // blocks a new one.
            if( MassNotifier.Status.StatusFlags.DiagnosticsActive == true )
            {
                ShowErrorDialog( "Diagnostics already active." );
                return;
            }

            // A worker left from an earlier run is asked to cancel and is released before a new
            // one takes its place.
            if( backgroundWorkerDiagnostics != null )
            {
                backgroundWorkerDiagnostics.CancelAsync();
                backgroundWorkerDiagnostics.Dispose();
                backgroundWorkerDiagnostics = null;
            }

            // begin test
            backgroundWorkerDiagnostics = new BackgroundWorker();
            // Cancellation support is required because DoWork polls CancellationPending and the
            // dialog handlers call CancelAsync.
            backgroundWorkerDiagnostics.WorkerSupportsCancellation = true;
            backgroundWorkerDiagnostics.DoWork += new DoWorkEventHandler( backgroundWorkerDiagnostics_DoWork );
            backgroundWorkerDiagnostics.RunWorkerCompleted += new RunWorkerCompletedEventHandler( backgroundWorkerDiagnostics_RunWorkerCompleted );
            // The worker is started before the dialog appears because ShowDialog below does not
            // return until the dialog closes.
            backgroundWorkerDiagnostics.RunWorkerAsync();

            // and display progress text
            if( dialogProgress != null )
            {
                dialogProgress.Close();
                dialogProgress.Dispose();
            }
            dialogProgress = new DialogProgress( "Diagnostics Active", true, true );
			// FormClosing cancels or releases the worker and may wait on the device. FormClosed
			// then releases whichever worker is still held.
			dialogProgress.FormClosing += new FormClosingEventHandler( dialogProgress_FormClosing );
			dialogProgress.FormClosed += new FormClosedEventHandler( dialogProgress_FormClosed );
			// ShowDialog blocks until the dialog closes, whether the operator cancelled or
			// RunWorkerCompleted closed it. The clean-up below therefore runs afterwards; the
			// dialog is disposed here, once its modal loop has ended.
			dialogProgress.ShowDialog();
			dialogProgress.Dispose();
			dialogProgress = null;

            // begin clean-up as required
            if( backgroundWorkerDiagnostics != null )
            {
                if( backgroundWorkerDiagnostics.IsBusy == true )
                {
                    backgroundWorkerDiagnostics.CancelAsync();
                }
                else
                {
                    backgroundWorkerDiagnostics.Dispose();
                    backgroundWorkerDiagnostics = null;
                }
            }
        }

        private void dialogProgress_FormClosing( object sender, FormClosingEventArgs e )
        {
            string nameSpace = "::dialogProgress_FormClosing";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // this function addresses the user clicking on the cancel button

            // begin clean-up as required
            if( backgroundWorkerDiagnostics == null )
                return;

            if( backgroundWorkerDiagnostics.IsBusy == true )
			{
                backgroundWorkerDiagnostics.CancelAsync();
			}
			else
			{
                backgroundWorkerDiagnostics.Dispose();
                backgroundWorkerDiagnostics = null;
			}

			// wait for the background thread to complete
			if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected )
				return;

			// This wait runs on the UI thread in up to 50 steps of 100 ms, about 5 seconds. It
			// lasts while the device reports diagnostics and audio both active, so the dialog
			// finishes closing once either flag clears or the limit is reached.
			int loopCount = 0;
			while( MassNotifier.Status.StatusFlags.DiagnosticsActive == true && MassNotifier.Status.StatusFlags.AudioActive == true && loopCount < 50 )
			{
				System.Threading.Thread.Sleep( 100 );
				loopCount++;
			}
        }

        private void dialogProgress_FormClosed( object sender, FormClosedEventArgs e )
        {
            string nameSpace = "::dialogProgress_FormClosed";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // begin clean-up as required
            if( backgroundWorkerDiagnostics != null )
            {
				if( backgroundWorkerDiagnostics.IsBusy == true )
				{
					backgroundWorkerDiagnostics.CancelAsync();
				}
				else
				{
					backgroundWorkerDiagnostics.Dispose();
					backgroundWorkerDiagnostics = null;
				}
            }
			else if( backgroundWorkerCalibration != null )
			{
				if( backgroundWorkerCalibration.IsBusy == true )
				{
					backgroundWorkerCalibration.CancelAsync();
				}
				else
				{
					backgroundWorkerCalibration.Dispose();
					backgroundWorkerCalibration = null;
				}
			}
        }

        private void backgroundWorkerDiagnostics_DoWork( object sender, DoWorkEventArgs e )
        {
            string nameSpace = "::backgroundWorkerDiagnostics_DoWork";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // With no connected device the worker ends without error, and RunWorkerCompleted
            // repeats the same check and returns without a message.
            if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected )
                return;

            try
            {
                // The diagnostic is started for all devices. The loop then waits up to 15 polls of
                // 100 ms, about 1.5 seconds, for the device to raise DiagnosticsActive.
                MassNotifier.RunDeviceDiagnostic( DeviceIndicatorType.AllDevices );
                int loopCount = 0;
                while( MassNotifier.Status.StatusFlags.DiagnosticsActive == false && loopCount < 15 )
                {
                    if( backgroundWorkerDiagnostics.CancellationPending == true )
                        throw new System.Threading.Tasks.TaskCanceledException( "Diagnostics cancelled." );

                    System.Threading.Thread.Sleep( 100 );
                    loopCount++;
                }
                // If the flag never rose, the device is treated as not supporting diagnostics. The
                // exception reaches RunWorkerCompleted as e.Error and its message is shown.
                if( loopCount >= 15 && MassNotifier.Status.StatusFlags.DiagnosticsActive == false )
                {
                    MassNotifier.Stop();
                    throw new NotSupportedException( "Diagnostics not supported." );
                }

                // This second wait has no limit. It ends only when the device clears the flag, or
                // on cancellation, where the thrown exception's message reaches the error dialog.
                while( MassNotifier.Status.StatusFlags.DiagnosticsActive == true )
                {
                    if( backgroundWorkerDiagnostics.CancellationPending == true )
                        throw new System.Threading.Tasks.TaskCanceledException( "Diagnostics cancelled." );

                    System.Threading.Thread.Sleep( 100 );
                }
            }
            finally
            {
                // Stop runs on every exit path, including the exceptions above, so a cancelled or
                // failed run still stops the device.
                MassNotifier.Stop();
            }
        }

        private void backgroundWorkerDiagnostics_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            string nameSpace = "::backgroundWorkerDiagnostics_RunWorkerCompleted";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // begin clean-up as required
            if( dialogProgress != null )
            {
                dialogProgress.Close();
            }

            // e.Error also carries the cancellation and not-supported exceptions thrown in DoWork.
            if( e.Error != null )
            {
                ShowErrorDialog( e.Error.Message );
            }
            else
            {
                if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected )
                    return;

                // A run passes only when both status words are zero. Each set bit marks a failed
                // unit.
                if( MassNotifier.StatusDetails.DriverStatus == 0 && MassNotifier.StatusDetails.AmplifierStatus == 0 )
                {
                    ShowMessageDialog( "Diagnostics succeeded. All amplifiers passed driver test.", "Diagnostics Complete", MessageBoxButtons.OK, MessageBoxIcon.Information );
                }
                else
                {
                    string message = "Diagnostics failed. ";
                    if( MassNotifier.StatusDetails.DriverStatus != 0 )
                    {
                        message += " Drivers: ";
                        // Bit i stands for unit number i+1. Example: with AmplifierCount 4 and
                        // DriverStatus 0b0101, the list is built as "1,3," and trimming at the
                        // last comma leaves "Drivers: 1,3".
                        for( int i = 0; i < MassNotifier.StatusDetails.AmplifierCount; i++ )
                        {
                            uint mask = (uint) ( 1 << i );
                            if( ( (uint) MassNotifier.StatusDetails.DriverStatus & mask ) == mask )
                            {
                                message += ( i + 1 ).ToString() + ",";
                            }
                        }
                        if( message.Contains( "," ) == true )
                            message = message.Substring( 0, message.LastIndexOf( "," ) );
                    }
                    if( MassNotifier.StatusDetails.AmplifierStatus != 0 )
                    {
                        message += " Amps: ";
                        for( int i = 0; i < MassNotifier.StatusDetails.AmplifierCount; i++ )
                        {
                            uint mask = (uint) ( 1 << i );
                            // AmplifierStatus is cast to ushort, so only its low 16 bits are
                            // tested. Example: AmplifierStatus 0b0010 adds "Amps: 2".
                            if( ( (ushort) MassNotifier.StatusDetails.AmplifierStatus & mask ) == mask )
                            {
                                message += ( i + 1 ).ToString() + ",";
                            }
                        }
                        if( message.Contains( "," ) == true )
                            message = message.Substring( 0, message.LastIndexOf( "," ) );
                    }
                    ShowMessageDialog( message, "Diagnostics Complete", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                }
            }
        }

        private void buttonCalibrateSensor_Click( object sender, EventArgs e )
        {
            string nameSpace = "::buttonCalibrateSensor_Click";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected )
                return;

            // Calibration requires a device with at least 8 digital inputs.
            if( TelvotecMnsDeviceGen2.DigitalInputCount < 8 )
            {
                ShowErrorDialog( "Not supported." );
                return;
            }
            // The same DiagnosticsActive flag guards both flows, so a running self test also
            // blocks calibration.
            if( MassNotifier.Status.StatusFlags.DiagnosticsActive == true )
            {
                ShowErrorDialog( "Calibration already active." );
                return;
            }

            // begin test
            backgroundWorkerCalibration = new BackgroundWorker();
            // Progress reporting is enabled so that ProgressChanged can forward text to the
            // dialog.
            backgroundWorkerCalibration.WorkerReportsProgress = true;
            backgroundWorkerCalibration.ProgressChanged += new ProgressChangedEventHandler( backgroundWorkerCalibration_ProgressChanged );
            backgroundWorkerCalibration.WorkerSupportsCancellation = true;
            backgroundWorkerCalibration.DoWork += new DoWorkEventHandler( backgroundWorkerCalibration_DoWork );
            backgroundWorkerCalibration.RunWorkerCompleted += new RunWorkerCompletedEventHandler( backgroundWorkerCalibration_RunWorkerCompleted );
            backgroundWorkerCalibration.RunWorkerAsync();

            // and display progress text
            if( dialogProgress != null )
            {
                dialogProgress.Close();
                dialogProgress.Dispose();
            }
            dialogProgress = new DialogProgress( "Calibration Active", true, true );
			dialogProgress.FormClosing += new FormClosingEventHandler( dialogProgress_FormClosing );
			dialogProgress.FormClosed += new FormClosedEventHandler( dialogProgress_FormClosed );
			// ShowDialog blocks until the operator closes the dialog or RunWorkerCompleted closes
			// it.
			dialogProgress.ShowDialog();

            // begin clean-up as required
            if( backgroundWorkerDiagnostics != null )
            {
                if( backgroundWorkerDiagnostics.IsBusy == true )
                {
                    backgroundWorkerDiagnostics.CancelAsync();
                }
                else
                {
                    backgroundWorkerDiagnostics.Dispose();
                    backgroundWorkerDiagnostics = null;
                }
            }
        }

        private void backgroundWorkerCalibration_DoWork( object sender, DoWorkEventArgs e )
        {
            string nameSpace = "::backgroundWorkerCalibration_DoWork";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            if( TelvotecMnsDeviceGen2 == null || TelvotecMnsDeviceGen2.NotConnected )
                return;

            double volumePercentage = MassNotifier.VolumePercentage;
        }

        private void backgroundWorkerCalibration_ProgressChanged( object sender, ProgressChangedEventArgs e )
        {
            string nameSpace = "::backgroundWorkerCalibration_ProgressChanged";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

			// The UserState passed with a progress report is taken as the text to display.
			var message = (string) e.UserState;
            dialogProgress.UpdateText( message );
        }

        private void backgroundWorkerCalibration_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            string nameSpace = "::backgroundWorkerCalibration_RunWorkerCompleted";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, EventIDs.AdministrativeShell, className + nameSpace );

            // begin clean-up as required
            if( dialogProgress != null )
            {
                dialogProgress.Close();
                dialogProgress.Dispose();
                dialogProgress = null;
            }

            if( e.Error != null )
            {
                ShowErrorDialog( e.Error.Message );
            }
            else
            {
                ShowMessageDialog( "Calibration succeeded.", "Calibration Complete", MessageBoxButtons.OK, MessageBoxIcon.Information );
            }
        }

        // Dispose: clean-up
        protected override void Dispose( bool disposing )
        {
            // The designer container is disposed only when disposing is true.
            if( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose( disposing );

            // The workers and the progress dialog are released after base.Dispose whatever the
            // disposing flag is. Fields already cleared by the flow handlers are skipped.
            if( backgroundWorkerDiagnostics != null )
            {
                backgroundWorkerDiagnostics.Dispose();
                backgroundWorkerDiagnostics = null;
            }
            if( backgroundWorkerCalibration != null )
            {
                backgroundWorkerCalibration.Dispose();
                backgroundWorkerCalibration = null;
            }

            if( dialogProgress != null )
            {
                dialogProgress.Dispose();
                dialogProgress = null;
            }
        }

        /// <summary>
        /// Both buttons sit in PanelMain at y=7 with size 116 by 23. The calibration button starts
        /// disabled, and each button's Click is wired to its handler above.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonRunDriverSelfTest = new Button();
            this.buttonCalibrateSensor = new Button();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add( this.buttonCalibrateSensor );
            this.PanelMain.Controls.Add( this.buttonRunDriverSelfTest );
            this.PanelMain.Size = new System.Drawing.Size( 444, 37 );
            // 
            // buttonRunDriverSelfTest
            // 
            this.buttonRunDriverSelfTest.Location = new System.Drawing.Point( 7, 7 );
            this.buttonRunDriverSelfTest.Name = "buttonRunDriverSelfTest";
            this.buttonRunDriverSelfTest.Size = new System.Drawing.Size( 116, 23 );
            this.buttonRunDriverSelfTest.TabIndex = 0;
            this.buttonRunDriverSelfTest.Text = "Run Driver Self Test";
            this.buttonRunDriverSelfTest.UseVisualStyleBackColor = true;
            this.buttonRunDriverSelfTest.Click += new EventHandler( this.buttonRunDriverSelfTest_Click );
            // 
            // buttonCalibrateSensor
            // 
            this.buttonCalibrateSensor.Enabled = false;
            this.buttonCalibrateSensor.Location = new System.Drawing.Point( 129, 7 );
            this.buttonCalibrateSensor.Name = "buttonCalibrateSensor";
            this.buttonCalibrateSensor.Size = new System.Drawing.Size( 116, 23 );
            this.buttonCalibrateSensor.TabIndex = 1;
            this.buttonCalibrateSensor.Text = "Calibrate Sensor";
            this.buttonCalibrateSensor.UseVisualStyleBackColor = true;
            this.buttonCalibrateSensor.Click += new EventHandler( this.buttonCalibrateSensor_Click );
            // 
            // MassNotificationUserControlTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = className;
            this.Size = new System.Drawing.Size( 444, 37 );
            this.PanelMain.ResumeLayout( false );
            this.ResumeLayout( false );
        }
    }
}
