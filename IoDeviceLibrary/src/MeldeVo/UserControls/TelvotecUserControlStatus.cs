/*
 * Shows a grid of a device's components, one row each, with Device, Connected and Error columns,
 * and refreshes those rows as the device reports property changes. When the grid state turns
 * Connected or Not_Connected, OnDataGridViewStateChanged calls InitializeDataGridView, which
 * rebuilds the rows and stores each component's row position in an index field. After that,
 * HandleDevicePropertyChanged picks a set of update methods by device type. Each method reads its
 * index field and writes True/False text plus an error, warning or cleared row style, or blanks
 * the row through resetRowState. Clicking a row raises ViewStatus with the DeviceTypes value
 * matched by row index, and the Details button opens one reusable details dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonControls.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using IoDeviceLibrary.Devices;
using ObneVex.Devices;
using RouterLibrary.Devices;
using SpotlightLibrary.Devices;


namespace MeldeVo.UserControls
{
    /// <summary>
    /// TelvotecUserControlStatus provides a user interface showing the status of the components of an TELVOTEC device.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecUserControlStatus : DeviceUserControlStatus, ITelvotecUserControl
    {
        #region -- Enumerations --

        /// <summary>
        /// Gives each component kind a fixed integer from 0 to 9; the values are set explicitly, so
        /// reordering the members does not change them.
        /// </summary>
        private enum ObneVextatusFieldType
        {
            Router = 0,
            Pan_and_Tilt = 1,
            Audio_Streamer = 2,
            Audio_Amplifier = 3,
            Camera_Controller = 4,
            Video_Streamer = 5,
            Serial_Port_Server = 6,
            Maxa_Beam = 7,
            Laser = 8,
            Mass_Notifier = 9
        }

        #endregion


        #region -- Constants --

        /// <summary>
        /// Prefixed to every trace message in this class, and also assigned as the control's Name
        /// in InitializeComponent.
        /// </summary>
        private const string className = "TelvotecUserControlStatus";

        #endregion


        #region -- Events --

        /// <summary>
        /// Raised only by dataGridViewMain_CellClick, and only when a subscriber exists and the
        /// clicked row maps to a known component.
        /// </summary>
        public event EventHandler<ViewStatusEventArgs> ViewStatus;

        #endregion


        #region -- Data Members --

        /// <summary>
        /// The one open details dialog, or null when none is open. buttonDetails_Click creates it,
        /// the FormClosed handler and Dispose release it, and HandleDeviceChanged points it at the
        /// new device.
        /// </summary>
        DeviceDialogDetails deviceDialogDetails;
        /// <summary>
        /// Each row index field holds the grid row of one component, or -1 when the current device
        /// has no row for it. InitializeDataGridView resets them all to -1 and then numbers rows in
        /// the order it adds them.
        /// </summary>
        int routerRowIndex;
        int panTiltRowIndex;
        int audioStreamerRowIndex;
        int audioAmplifierRowIndex;
        int cameraControllerRowIndex;
        int videoStreamerRowIndex;
        /// <summary>
        /// One row is shared by an I/O device and a serial port server;
        /// updateSerialPortServerStatus relabels it to match whichever one the device has.
        /// </summary>
        int serialPortServerRowIndex;
        /// <summary>
        /// Index of the spotlight row. Its label reads Laser or MaxaBeam depending on
        /// Spotlight.IsLaser. It is separate from laserRowIndex, which belongs to devices that
        /// report HasLaser.
        /// </summary>
        int spotlightRowIndex;
        int laserRowIndex;
        int massNotifierRowIndex;
        /// <summary>
        /// Highest valid row index, set to the row count minus one, so it is -1 for an empty grid;
        /// resetRowState treats it as an upper bound. It is assigned only on the paths that finish
        /// building rows.
        /// </summary>
        int maxRowIndex;

        #endregion


        #region -- Properties --

        /// <summary>
        /// Telvotec gets or sets the device shown by this control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecBase Telvotec
        {
            get
            {
                // This returns null when the assigned device is not an ITelvotecBase.
                return Device as ITelvotecBase;
            }
            set
            {
                // Writes straight to the base Device property. Telvotec and TelvotecDevice both
                // read back from Device by casting, so there is no second field to keep in step.
                Device = value;
            }
        }


        /// <summary>
        /// TelvotecDevice gets the device shown by this control as an TELVOTEC device.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecDevice TelvotecDevice
        {
            get
            {
                // This is null for devices that implement ITelvotecBase but not ITelvotecDevice,
                // such as the I/O-only devices handled in InitializeDataGridView.
                return Device as ITelvotecDevice;
            }
        }

        #endregion


        #region -- Construction --

        /// <summary>
        /// Designer-style constructor; the grid, panel, Connect button and first two columns it
        /// configures come from the DeviceUserControlStatus base.
        /// </summary>
        public TelvotecUserControlStatus() : base()
        {
            const string methodName = "::TelvotecUserControlStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            
            // Adds the Error column and the Details button to the base grid and panel, and wires
            // up the grid's click and hover handlers.
            InitializeComponent();

            // This control has no web page, so the base link label is turned off and hidden.
            WebPageEnabled = false;
            SetControlVisibleState(LinkLabelWebPage, false);
        }

        #endregion


        #region -- Private Methods --

        /// <summary>
        /// HandleDeviceChanged notifies base classes that the underlying device has changed.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            // Runs when the base reports that a different device is assigned.
            const string methodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // An open details dialog is moved to the new device rather than closed. It receives
            // TelvotecDevice, which is null for devices that only implement ITelvotecBase.
            if (deviceDialogDetails != null)
            {
                deviceDialogDetails.Device = TelvotecDevice;
            }

            // Base handling runs after the dialog has already been retargeted.
            base.HandleDeviceChanged();
        }


        /// <summary>
        /// HandleDevicePropertyChanged is called to handle the property changed event for the arguments
        /// sent via the device property changed event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            // Refreshes the Connect button text and the status rows that the current device type
            // can show.
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Any exception thrown below is traced as a warning and swallowed. An exception in one
            // update method skips the update methods after it in the same case.
            try
            {
                // Verify state
                if (Parent == null)
                {
                    // Skipped while the control has no parent, so a detached control does no grid
                    // work.
                    return;
                }
                if (Parent.Visible == false)
                {
                    // Skipped while the parent is hidden; rows are refreshed on the first property
                    // change that arrives while the parent is visible.
                    return;
                }
                if (Telvotec == null)
                {
                    return;
                }

                // Base-class grid state step, run before the Connect button and the rows are
                // touched.
                UpdateDataGridViewState();

                // Update connect button
            
                if (Telvotec.NotConnected == true)
                {
                    // The button offers Connect while the device is not connected and Disconnect
                    // otherwise, matching the texts OnDataGridViewStateChanged sets.
                    SetControlText(ButtonConnect, StringResourceManager.Instance.Connect);
                }
                else
                {
                    SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
                }

                // Update status 
    
                switch (Telvotec.TelvotecType)
                {
                    // Each device type refreshes only the rows it can have; a row whose update
                    // method is not called keeps whatever text it last held. Axis refreshes the
                    // camera controller and video streamer rows.
                    case TelvotecDeviceTypes.Axis:
                        updateCameraControllerStatus();
                        updateCameraStreamerStatus();
                        break;
                    // A 360X refreshes its audio streamer and router rows; the serial port server
                    // row is left as it was.
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        updateAudioStreamerStatus();
                        updateRouterStatus();
                        break;
                    // A Streamer refreshes only its audio streamer row.
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        updateAudioStreamerStatus();
                        break;
                    // Custom refreshes all ten rows, the same set as the default case.
                    case TelvotecDeviceTypes.Custom:
                        updateAudioAmplifierStatus();
                        updateAudioStreamerStatus();
                        updateCameraControllerStatus();
                        updateCameraStreamerStatus();
                        updateSerialPortServerStatus();
                        updatePanTiltStatus();
                        updateRouterStatus();
                        updateSpotlightStatus();
                        updateLaserStatus();
                        updateMassNotifierStatus();
                        break;
                     // RX refreshes every row except the mass notifier, because
                     // updateMassNotifierStatus resets its row for any device that is not an
                     // ITelvotecMnsDevice.
                     case TelvotecDeviceTypes.TELVOTEC_RX:
                        updateAudioAmplifierStatus();
                        updateAudioStreamerStatus();
                        updateCameraControllerStatus();
                        updateCameraStreamerStatus();
                        updateSerialPortServerStatus();
                        updatePanTiltStatus();
                        updateRouterStatus();
                        updateSpotlightStatus();
                        updateLaserStatus();
                        break;
                     // NXT skips the audio streamer, matching InitializeDataGridView, which never
                     // adds that row for NXT devices.
                     case TelvotecDeviceTypes.TELVOTEC_NXT:
                        updateCameraControllerStatus();
                        updateCameraStreamerStatus();
                        updateMassNotifierStatus();
                        updatePanTiltStatus();
                        updateSpotlightStatus();
                        updateLaserStatus();
                        break;
                     // MNS refreshes its audio streamer, router and mass notifier rows; it never
                     // has an amplifier row.
                     case TelvotecDeviceTypes.TELVOTEC_MNS:
                        updateAudioStreamerStatus();
                        updateRouterStatus();
                        updateMassNotifierStatus();
                        break;
                    // Ixvilix_Edge refreshes only the mass notifier row.
                    case TelvotecDeviceTypes.Ixvilix_Edge:
                        updateMassNotifierStatus();
                        break;
                    // IO refreshes the shared I/O or serial port server row and the router row,
                    // the only two rows an I/O-only device can get.
                    case TelvotecDeviceTypes.TELVOTEC_IO:
                        updateSerialPortServerStatus();
                        updateRouterStatus();
                        break;
                    // Unlisted types refresh all ten rows. Rows the device lacks hold -1 and are
                    // left untouched by resetRowState.
                    default:
                        updateAudioAmplifierStatus();
                        updateAudioStreamerStatus();
                        updateCameraControllerStatus();
                        updateCameraStreamerStatus();
                        updateSerialPortServerStatus();
                        updatePanTiltStatus();
                        updateRouterStatus();
                        updateSpotlightStatus();
                        updateLaserStatus();
                        updateMassNotifierStatus();
                        break;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + ex.ToString());
            }
        }


        /// <summary>
        /// InitializeDataGridView is called to initialize the contents of the Data Grid View when a device is connected.
        /// </summary>
        protected override void InitializeDataGridView()
        {
            // Rebuilds the grid rows for the current device and records each component's row
            // position.
            const string methodName = "::InitializeDataGridView";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The rows are cleared before the null check, so with no device the grid is left
            // empty.
            DataGridViewMain.Rows.Clear();
            if (Telvotec == null)
            {
                return;
            }

            // All indices go back to -1 first, so no index still points at a row left over from
            // the previous device.
            audioAmplifierRowIndex = -1;
            audioStreamerRowIndex = -1;
            cameraControllerRowIndex = -1;
            serialPortServerRowIndex = -1;
            panTiltRowIndex = -1;
            routerRowIndex = -1;
            spotlightRowIndex = -1;
            videoStreamerRowIndex = -1;
            laserRowIndex = -1;
            massNotifierRowIndex = -1;

            // Counts rows as they are added; each index takes the current count, then the count
            // goes up by one.
            int rowCount = 0;
            
            // A device that is not an ITelvotecDevice can only show router and I/O rows; any other
            // type leaves the grid empty and the indices at -1.
            if (TelvotecDevice == null)
            {
                // I/O-only devices take a separate path that can add at most a router row and one
                // I/O or serial port server row.
                if (Telvotec is ITelvotecIoDevice)
                {
                    ITelvotecIoDevice telvotecIoDevice = Telvotec as ITelvotecIoDevice;

                    // Router
                    
                    if (telvotecIoDevice.HasRouter == true)
                    {
                        // Columns 1 and 2 start as empty strings; update methods later fill in
                        // True or False.
                        DataGridViewMain.Rows.Add(new object[]
                        {
                            StringResourceManager.Instance.Router,
                            string.Empty,
                            string.Empty
                        });
                        // The post-increment stores the position of the row just added. Example:
                        // the first row added gets 0 and leaves rowCount at 1.
                        routerRowIndex = rowCount++;
                    }
                    
                    // Serial Port Server
                     
                    if (telvotecIoDevice.HasIoDevice == true)
                    {
                        // An I/O device takes precedence over a serial port server here, and both
                        // use serialPortServerRowIndex, so at most one such row appears.
                        DataGridViewMain.Rows.Add(new object[]
                        {
                            "I/O Device",
                            string.Empty,
                            string.Empty
                        });
                        serialPortServerRowIndex = rowCount++;
                    }
                    else if (telvotecIoDevice.HasSerialPortServer == true)
                    {
                        DataGridViewMain.Rows.Add(new object[]
                        {
                            StringResourceManager.Instance.SerialPortServer,
                            string.Empty,
                            string.Empty
                        });
                        serialPortServerRowIndex = rowCount++;
                    }

                    // Example: with both a router and an I/O device, the indices are router 0 and
                    // serial port server 1, and maxRowIndex is 1.
                    maxRowIndex = rowCount - 1;
                    AutoSizeDataGridViewHeight();
                    
                }
                // Devices that are neither an ITelvotecDevice nor an ITelvotecIoDevice end here
                // with an empty grid.
                return;
            }

            // Audio Amplifier

            if (TelvotecDevice is ITelvotecMnsDevice == false)
            {
                // Runs only for non-MNS devices, so an MNS device never gets an amplifier row even
                // when HasAudioAmplifier is true.
                if (TelvotecDevice.HasAudioAmplifier == true)
                {
                    DataGridViewMain.Rows.Add(new object[]
                    {
                        StringResourceManager.Instance.AudioAmplifier,
                        string.Empty,
                        string.Empty
                    });
                    audioAmplifierRowIndex = rowCount++;
                }
            }

            // Audio Streamer

            if (TelvotecDevice.HasAudioStreamer == true)
            {
                // Ixvilix_Edge and NXT devices get no audio streamer row, even when they report
                // one.
                if (Telvotec.TelvotecType != TelvotecDeviceTypes.Ixvilix_Edge && Telvotec.TelvotecType != TelvotecDeviceTypes.TELVOTEC_NXT)
                {
                    DataGridViewMain.Rows.Add(new object[]
                    {
                        StringResourceManager.Instance.AudioStreamer,
                        string.Empty,
                        string.Empty
                    });
                    audioStreamerRowIndex = rowCount++;
                }
            }

            // Camera Controller

            if (TelvotecDevice.HasCameraController == true)
            {
                // Rows below are added in a fixed order, so their indices follow that order.
                // Example: a device with only a camera controller, a router and a video streamer
                // gets 0, 1 and 2.
                DataGridViewMain.Rows.Add(new object[]
                {
                    StringResourceManager.Instance.CameraController,
                    string.Empty,
                    string.Empty
                });
                cameraControllerRowIndex = rowCount++;
            }

            // Serial Port Server

            if (TelvotecDevice.HasSerialPortServer == true)
            {
                // Full devices always label this row as a serial port server; only I/O-only
                // devices can show it as an I/O device.
                DataGridViewMain.Rows.Add(new object[]
                {
                    StringResourceManager.Instance.SerialPortServer,
                    string.Empty,
                    string.Empty
                });
                serialPortServerRowIndex = rowCount++;
            }

            // Pan Tilt

            if (TelvotecDevice.HasPanTilt == true)
            {
                // Refreshed by updatePanTiltStatus, the only row that can show the warning style.
                DataGridViewMain.Rows.Add(new object[]
                {
                    StringResourceManager.Instance.PanTilt,
                    string.Empty,
                    string.Empty
                });
                panTiltRowIndex = rowCount++;
            }

            // Router

            if (TelvotecDevice.HasRouter == true)
            {
                // Checked through TelvotecDevice; I/O-only devices added their router row on the
                // branch above.
                DataGridViewMain.Rows.Add(new object[]
                {
                    StringResourceManager.Instance.Router,
                    string.Empty,
                    string.Empty
                });
                routerRowIndex = rowCount++;
            }

            // Spotlight

            if (TelvotecDevice.HasSpotlight == true)
            {
                // The label depends on IsLaser, but the row index is the same either way;
                // updateSpotlightStatus rewrites the label on every refresh.
                if (TelvotecDevice.Spotlight.IsLaser == true)
                {
                    DataGridViewMain.Rows.Add(new object[]
                    {
                        StringResourceManager.Instance.Laser,
                        string.Empty,
                        string.Empty
                    });
                }
                else
                {
                    DataGridViewMain.Rows.Add(new object[]
                    {
                        StringResourceManager.Instance.MaxaBeam,
                        string.Empty,
                        string.Empty
                    });
                }
                // Set once for either label, so clicking this row always maps through
                // spotlightRowIndex.
                spotlightRowIndex = rowCount++;
            }

            // Video Streamer

            if (TelvotecDevice.HasVideoStreamer == true)
            {
                // This row is refreshed by updateCameraStreamerStatus, which reads
                // VideoStreamerConnected and the VideoStreamer's state.
                DataGridViewMain.Rows.Add(new object[]
                {
                    StringResourceManager.Instance.VideoStreamer,
                    string.Empty,
                    string.Empty
                });
                videoStreamerRowIndex = rowCount++;
            }

            // Laser

            if (TelvotecDevice.HasLaser == true)
            {
                // A separate row from the spotlight, so a device with both a laser spotlight and
                // HasLaser shows two rows labeled Laser.
                DataGridViewMain.Rows.Add(new object[]
                {
                    StringResourceManager.Instance.Laser,
                    string.Empty,
                    string.Empty
                });
                laserRowIndex = rowCount++;
            }

            // Mass Notifier

            if (TelvotecDevice is ITelvotecMnsDevice)
            {
                // Only MNS devices expose HasMassNotifier, so the cast comes after the type check.
                if (((ITelvotecMnsDevice)TelvotecDevice).HasMassNotifier == true)
                {
                    // The label is a literal string rather than a resource lookup;
                    // updateMassNotifierStatus writes the same literal.
                    DataGridViewMain.Rows.Add(new object[]
                    {
                        "Mass Notifier",
                        string.Empty,
                        string.Empty
                    });
                    massNotifierRowIndex = rowCount++;
                }
            }

            // Example: with six rows added, rowCount is 6 and maxRowIndex is 5.
            maxRowIndex = rowCount - 1;
            // Resizes the grid height to fit the rows just added.
            AutoSizeDataGridViewHeight();
        }


        /// <summary>
        /// OnDataGridViewStateChanged is called when the state of the control is set to a new state.
        /// </summary>
        protected override void OnDataGridViewStateChanged()
        {
            // Sets the Connect button and the grid contents whenever the base changes
            // DataGridViewState.
            const string methodName = "::OnDataGridViewStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            switch (DataGridViewState)
            {
                // Once connected, the button offers Disconnect and the rows are rebuilt for the
                // device's current components.
                case DataGridViewStateType.Connected:
                    SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
                    SetControlEnableState(ButtonConnect, true);
                    InitializeDataGridView();
                    break;
                case DataGridViewStateType.Not_Connected:
                    // While the device is still connecting, the button already reads Disconnect;
                    // in every other not-connected case it reads Connect.
                    if (Device.ConnectionState == ConnectionStateType.Connecting)
                    {
                        SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
                    }
                    else
                    {
                        SetControlText(ButtonConnect, StringResourceManager.Instance.Connect);
                    }
                    SetControlEnableState(ButtonConnect, true);
                    // Rows are rebuilt here as well, so the component list is shown even while not
                    // connected.
                    InitializeDataGridView();
                 break;
                default:
                    // Any other state disables the button and empties the grid. The row index
                    // fields keep their old values until the next rebuild.
                    SetControlEnableState(ButtonConnect, false);
                    DataGridViewMain.Rows.Clear();
                    AutoSizeDataGridViewHeight();
                    break;
            }
        }


        /// <summary>
        /// Fills the router row, reaching the router through either a full device or a concrete
        /// TelvotecIoDevice.
        /// </summary>
        private void updateRouterStatus()
        {
            const string methodName = "::updateRouterStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
             // An index of -1, meaning no router row, makes every resetRowState call below do
             // nothing.
             int value = routerRowIndex;

            // Check device

            if (Telvotec == null)
            {
                // A missing device blanks the row to False/False and clears its error style.
                resetRowState(value);
                return;
            }
            if (Telvotec.NotConnected == true)
            {
                resetRowState(value);
                return;
            }

            // Get router

            IRouterDevice device = null;
 
            // A device that is not an ITelvotecDevice gets its router only through the concrete
            // TelvotecIoDevice type; implementing ITelvotecIoDevice alone is not enough here.
            if (TelvotecDevice == null)
            {
                if (Telvotec is TelvotecIoDevice)
                {
                    // The cast is guarded by the type test above, so it cannot fail.
                    TelvotecIoDevice telvotecIoDevice = (TelvotecIoDevice)Telvotec;
                    if (telvotecIoDevice.HasRouter == true)
                    {
                        device = telvotecIoDevice.Router;
                     }
                }
            }
            else
            {
                if (TelvotecDevice.HasRouter == true)
                {
                    device = TelvotecDevice.Router;
                }
            }

            // Check control

            if (device == null)
            {
                // Devices without a router end here.
                resetRowState(value);
                 return;
            }

            // Update router status
                
            if (device.NotConnected == true)
            {
                // Cannot_Connect shows Error True with the error style. Any other not-connected
                // state shows the error style with Error False. Example: a router that is still
                // connecting shows Connected False, Error False, styled as an error.
                gridConnected = StringResourceManager.Instance.False;
                if (device.ConnectionState == ConnectionStateType.Cannot_Connect)
                {
                    gridError = StringResourceManager.Instance.True;
                    SetDataGridViewRowErrorState(value);
                }
                else if (Telvotec.NotConnected == false)
                {
                    gridError = StringResourceManager.Instance.False;
                    SetDataGridViewRowErrorState(value);
                }
            }
            else
            {
                // A connected router clears any earlier error style.
                gridConnected = StringResourceManager.Instance.True;
                gridError = StringResourceManager.Instance.False;
                ClearDataGridViewRowErrorState(value);
            }
            // Column index 1 is the Connected column and index 2 is the Error column.
            SetDataGridViewRowValue(value, 1, gridConnected);
            SetDataGridViewRowValue(value, 2, gridError);
        }


        /// <summary>
        /// Fills the pan-tilt row; unlike the other update methods, it can set a warning style
        /// based on the controller's error code.
        /// </summary>
        private void updatePanTiltStatus()
        {
            const string methodName = "::updatePanTiltStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = panTiltRowIndex;

            // A missing or disconnected device, or one without pan-tilt, blanks the row through
            // resetRowState.
            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasPanTilt == false)
            {
                resetRowState(value);
            }
            else
            {
                if (TelvotecDevice.PanTiltControllerConnected == false)
                {
                    // With a router present and PowerState false, the controller is taken as
                    // powered off: it shows not connected but with no error.
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            // Only Cannot_Connect sets Error True; other disconnected states keep
                            // Error False but still get the error style.
                            if (TelvotecDevice.PanTiltController.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    // The error code is narrowed to a byte, so values run from 0 to 255. Example:
                    // 0 clears the row, 0x0C (12) gives a warning, and 0x20 (32) gives an error.
                    int errorStatus = (byte)TelvotecDevice.PanTiltController.ErrorStatus;
                    if (errorStatus == 0)
                    {
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else if (errorStatus < 0x10)
                    {
                        gridError = StringResourceManager.Instance.True;
                        SetDataGridViewRowWarningState(value);
                    }
                    else
                    {
                        gridError = StringResourceManager.Instance.True;
                        SetDataGridViewRowErrorState(value);
                    }
                }
                // Values are written only on this branch; the reset branches above write theirs
                // through resetRowState.
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the audio streamer row with the same power-off and Cannot_Connect rules as the
        /// pan-tilt row, but without error codes.
        /// </summary>
        private void updateAudioStreamerStatus()
        {
            const string methodName = "::updateAudioStreamerStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = audioStreamerRowIndex;

            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasAudioStreamer == false)
            {
                resetRowState(value);
            }
            else
            {
                if (TelvotecDevice.AudioStreamerConnected == false)
                {
                    // Router present and PowerState false means not connected with no error style;
                    // the same rule appears in the other component update methods.
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            if (TelvotecDevice.AudioStreamer.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    // A connected audio streamer always shows Error False, since no fault value is
                    // read here.
                    gridConnected = StringResourceManager.Instance.True;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the amplifier row. For MNS devices, InitializeDataGridView adds no amplifier row,
        /// so the index stays -1 and any reset is ignored.
        /// </summary>
        private void updateAudioAmplifierStatus()
        {
            const string methodName = "::updateAudioAmplifierStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = audioAmplifierRowIndex;

            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasAudioAmplifier == false)
            {
                resetRowState(value);
            }
            else
            {
                if (TelvotecDevice.AudioAmplifierConnected == false)
                {
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            // The error column turns True only when the amplifier itself reports
                            // Cannot_Connect.
                            if (TelvotecDevice.AudioAmplifier.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the camera controller row using CameraControllerConnected and the controller's own
        /// connection state.
        /// </summary>
        private void updateCameraControllerStatus()
        {
            const string methodName = "::updateCameraControllerStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = cameraControllerRowIndex;

            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasCameraController == false)
            {
                resetRowState(value);
            }
            else
            {
                if (TelvotecDevice.CameraControllerConnected == false)
                {
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            if (TelvotecDevice.CameraController.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the video streamer row; it is named for the camera but reads videoStreamerRowIndex
        /// and the VideoStreamer members.
        /// </summary>
        private void updateCameraStreamerStatus()
        {
            const string methodName = "::updateCameraStreamerStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = videoStreamerRowIndex;

            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasVideoStreamer == false)
            {
                resetRowState(value);
            }
            else
            {
                if (TelvotecDevice.VideoStreamerConnected == false)
                {
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            // Cannot_Connect from the video streamer sets Error True; any other
                            // disconnected state shows False with the error style.
                            if (TelvotecDevice.VideoStreamer.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the shared I/O or serial port server row, relabels it first, and then reports the
        /// chosen device's state.
        /// </summary>
        private void updateSerialPortServerStatus()
        {
            const string methodName = "::updateSerialPortServerStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = serialPortServerRowIndex;

            // Check device

            if (Telvotec == null)
            {
                resetRowState(value);
                return;
            }

            // The I/O device check comes first, so an ITelvotecIoDevice relabels its shared row
            // before the connection check below.
            if (Telvotec is ITelvotecIoDevice)
            {
                // The I/O interface is checked first, so a device implementing ITelvotecIoDevice
                // is handled here even if it is also an ITelvotecDevice.
                ITelvotecIoDevice telvotecIoDevice = Telvotec as ITelvotecIoDevice;

                // With neither component, the row is blanked and nothing is relabeled.
                if (telvotecIoDevice.HasIoDevice == false && telvotecIoDevice.HasSerialPortServer == false)
                {
                    resetRowState(value);
                    return;
                }

                if (telvotecIoDevice.HasIoDevice == true)
                {
                    // The label is written straight into the grid cell with no range check, so it
                    // relies on the index set in InitializeDataGridView.
                    DataGridViewMain.Rows[value].Cells[0].Value = StringResourceManager.Instance.IoDevice;
                }
                else
                {
                    DataGridViewMain.Rows[value].Cells[0].Value = StringResourceManager.Instance.SerialPortServer;
                }
            }
            else if (TelvotecDevice != null)
            {
                if (TelvotecDevice.HasSerialPortServer == false)
                {
                    resetRowState(value);
                    return;
                }
                DataGridViewMain.Rows[value].Cells[0].Value = StringResourceManager.Instance.SerialPortServer;
            }

            // The label is already written, but the values are blanked while the device is
            // disconnected.
            if (Telvotec.NotConnected == true)
            {
                resetRowState(value);
                return;
            }

            // Power is assumed on unless a full device with a router reports otherwise; I/O-only
            // devices never change it.
            bool powerState = true;
            IIoDevice device = null;

            // Check serialPortServer

            if (TelvotecDevice == null)
            {
                // When both HasIoDevice and HasSerialPortServer are true, the SerialPortServer
                // assignment runs last and is the device reported.
                if (Telvotec is TelvotecIoDevice)
                {
                    if (((TelvotecIoDevice)Telvotec).HasIoDevice == true)
                    {
                        device = ((TelvotecIoDevice)Telvotec).IoDevice;
                    }
                    if (((TelvotecIoDevice)Telvotec).HasSerialPortServer == true)
                    {
                        device = ((TelvotecIoDevice)Telvotec).SerialPortServer;
                    }
                }
            }
            else if (TelvotecDevice.HasSerialPortServer == true)
            {
                // For full devices, PowerState is read only when a router exists, matching the
                // other update methods.
                device = TelvotecDevice.SerialPortServer;
                if (TelvotecDevice.HasRouter == true)
                {
                    powerState = TelvotecDevice.PowerState;
                }
            }

            if (device == null)
            {
                resetRowState(value);
                return;
            }

            // Update device status

            if (device.NotConnected == true)
            {
                // A powered-off device shows not connected without error styling.
                if (powerState == false)
                {
                    gridConnected = StringResourceManager.Instance.False;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.False;
                    if (Telvotec.NotConnected == false)
                    {
                        // Cannot_Connect gives Error True; other disconnected states give Error
                        // False with the error style.
                        if (device != null && device.ConnectionState == ConnectionStateType.Cannot_Connect)
                        {
                            gridError = StringResourceManager.Instance.True;
                            SetDataGridViewRowErrorState(value);
                        }
                        else
                        {
                            gridError = StringResourceManager.Instance.False;
                            SetDataGridViewRowErrorState(value);
                        }
                    }
                }
            }
            else
            {
                // A connected device clears the row's error style.
                gridConnected = StringResourceManager.Instance.True;
                gridError = StringResourceManager.Instance.False;
                ClearDataGridViewRowErrorState(value);
            }
            SetDataGridViewRowValue(value, 1, gridConnected);
            SetDataGridViewRowValue(value, 2, gridError);
        }


        /// <summary>
        /// Fills the spotlight row and rewrites its label on every call, since IsLaser decides
        /// between Laser and MaxaBeam.
        /// </summary>
        private void updateSpotlightStatus()
        {
            const string methodName = "::updateSpotlightStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = spotlightRowIndex;

            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasSpotlight == false)
            {
                resetRowState(value);
            }
            else
            {
                // The label is written into the cell directly, before the connection checks.
                if (TelvotecDevice.Spotlight.IsLaser == true)
                {
                    DataGridViewMain.Rows[value].Cells[0].Value = StringResourceManager.Instance.Laser;
                }
                else
                {
                    DataGridViewMain.Rows[value].Cells[0].Value = StringResourceManager.Instance.MaxaBeam;
                }
                if (TelvotecDevice.SpotlightConnected == false)
                {
                    // Router present and PowerState false shows the spotlight as off rather than
                    // as faulted.
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            if (TelvotecDevice.Spotlight.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the laser row for devices reporting HasLaser; it is separate from a spotlight that
        /// reports IsLaser.
        /// </summary>
        private void updateLaserStatus()
        {
            const string methodName = "::updateLaserStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = laserRowIndex;

            if (TelvotecDevice == null || TelvotecDevice.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (TelvotecDevice.HasLaser == false)
            {
                resetRowState(value);
            }
            else
            {
                // The row is relabeled Laser on each refresh, with the cell written directly.
                DataGridViewMain.Rows[value].Cells[0].Value = StringResourceManager.Instance.Laser;
                if (TelvotecDevice.LaserConnected == false)
                {
                    if (TelvotecDevice.HasRouter == true && TelvotecDevice.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (TelvotecDevice.NotConnected == false)
                        {
                            // Only the laser's own Cannot_Connect state sets Error True.
                            if (TelvotecDevice.Laser.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    gridError = StringResourceManager.Instance.False;
                    ClearDataGridViewRowErrorState(value);
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Fills the mass notifier row; it also treats any nonzero raw fault value as an error
        /// while connected.
        /// </summary>
        private void updateMassNotifierStatus()
        {
            const string methodName = "::updateMassNotifierStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string gridConnected = StringResourceManager.Instance.True;
            string gridError = StringResourceManager.Instance.False;
            int value = massNotifierRowIndex;

            // The cast yields null for anything that is not an MNS device, and that takes the
            // reset branch below.
            ITelvotecMnsDevice device = TelvotecDevice as ITelvotecMnsDevice;
            
            if (device == null || device.NotConnected == true)
            {
                resetRowState(value);
            }
            else if (device.HasMassNotifier == false)
            {
                resetRowState(value);
            }
            else
            {
                // The direct grid access has no bounds check, so massNotifierRowIndex must refer
                // to a row added for an ITelvotecMnsDevice whose HasMassNotifier was true.
                DataGridViewMain.Rows[value].Cells[0].Value = "Mass Notifier";
                if (device.MassNotifierConnected == false)
                {
                    // Router present and PowerState false is read from the MNS device itself and
                    // shows no error.
                    if (device.HasRouter == true && device.PowerState == false)
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridConnected = StringResourceManager.Instance.False;
                        if (device.NotConnected == false)
                        {
                            if (device.MassNotifier.ConnectionState == ConnectionStateType.Cannot_Connect)
                            {
                                gridError = StringResourceManager.Instance.True;
                                SetDataGridViewRowErrorState(value);
                            }
                            else
                            {
                                gridError = StringResourceManager.Instance.False;
                                SetDataGridViewRowErrorState(value);
                            }
                        }
                    }
                }
                else
                {
                    gridConnected = StringResourceManager.Instance.True;
                    // Any nonzero raw fault value sets Error True with the error style. There is
                    // no warning level here, unlike the pan-tilt error code.
                    if (device.MassNotifier.Status.DeviceFaults.DeviceFaultsRaw != 0)
                    {
                        gridError = StringResourceManager.Instance.True;
                        SetDataGridViewRowErrorState(value);
                    }
                    else
                    {
                        gridError = StringResourceManager.Instance.False;
                        ClearDataGridViewRowErrorState(value);
                    }
                }
                SetDataGridViewRowValue(value, 1, gridConnected);
                SetDataGridViewRowValue(value, 2, gridError);
            }
        }


        /// <summary>
        /// Blanks one row to Connected False and Error False and clears its error style.
        /// </summary>
        private void resetRowState(int rowIndex)
        {
            const string methodName = "::resetRowState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Indices outside 0 to maxRowIndex are ignored. This makes -1, the value for a
            // component with no row, a harmless no-op.
            if (rowIndex < 0 || rowIndex > maxRowIndex)
            {
                return;
            }

            ClearDataGridViewRowErrorState(rowIndex);
            SetDataGridViewRowValue(rowIndex, 1, StringResourceManager.Instance.False);
            SetDataGridViewRowValue(rowIndex, 2, StringResourceManager.Instance.False);
        }


        /// <summary>
        /// Opens the details dialog, or brings the existing one to the front, so there is never
        /// more than one.
        /// </summary>
        private void buttonDetails_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonDetails_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            
            // Show details

            if (deviceDialogDetails == null)
            {
                // The close handler is attached before Show, so closing the dialog always releases
                // it through deviceDialogDetails_FormClosed.
                deviceDialogDetails = new DeviceDialogDetails();
                deviceDialogDetails.FormClosed +=
                    new FormClosedEventHandler(deviceDialogDetails_FormClosed);
                // The dialog receives TelvotecDevice, which is null for devices that only
                // implement ITelvotecBase.
                deviceDialogDetails.Device = TelvotecDevice;
                SetChildFormStartPosition(deviceDialogDetails);
                deviceDialogDetails.Show();
            }
            else
            {
                // A second click reuses the open dialog rather than creating another.
                deviceDialogDetails.BringToFront();
            }
        }


        /// <summary>
        /// deviceDialogDetails_FormClosed is called to handle the form closed event for the device
        /// details dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deviceDialogDetails_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Disposes the closed dialog and clears the field, so the next Details click creates a
            // new one.
            const string methodName = "::deviceDialogDetails_FormClosed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (deviceDialogDetails != null && deviceDialogDetails.IsDisposed == false)
            {
                deviceDialogDetails.Dispose();
                deviceDialogDetails = null;
            }
        }


        /// <summary>
        /// dataGridViewMain_CellClick is called to handle the click event for the Grid View.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewMain_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Turns a clicked row into a DeviceTypes value and raises ViewStatus with it.
            const string methodName = "::dataGridViewMain_CellClick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // With no subscribers the click is ignored.
            if (ViewStatus == null)
            {
                return;
            }
            // A header click reports row -1 and is ignored. Because of this check, the -1 held by
            // missing components can never match below.
            if (e.RowIndex < 0)
            {
                return;
            }

            DeviceTypes deviceType;

            // Rows are matched by comparing against the index fields, so the mapping follows
            // whatever order InitializeDataGridView used.
            if (e.RowIndex == routerRowIndex)
            {
                deviceType = DeviceTypes.MikroTik_Router;
            }
            else if (e.RowIndex == panTiltRowIndex)
            {
                deviceType = DeviceTypes.Moxa_Pan_and_Tilt;
            }
            else if (e.RowIndex == audioStreamerRowIndex)
            {
                deviceType = DeviceTypes.Barix_Exstreamer_Audio_Streamer;
            }
            else if (e.RowIndex == audioAmplifierRowIndex)
            {
                deviceType = DeviceTypes.SAM_Audio_Amplifier;
            }
            else if (e.RowIndex == cameraControllerRowIndex)
            {
                deviceType = DeviceTypes.Sony_Visca_Camera_Controller;
            }
            else if (e.RowIndex == videoStreamerRowIndex)
            {
                deviceType = DeviceTypes.Axis_Video_Streamer;
            }
            else if (e.RowIndex == serialPortServerRowIndex)
            {
                deviceType = DeviceTypes.Lantronix_Serial_Port_Server;
            }
            else if (e.RowIndex == spotlightRowIndex)
            {
                // The spotlight row maps to Maxa_Beam_Spotlight whichever label it shows.
                deviceType = DeviceTypes.Maxa_Beam_Spotlight;
            }
            else if (e.RowIndex == laserRowIndex)
            {
                // The laser's device type comes from the runtime type of TelvotecDevice.Laser. Any
                // other type is traced as a warning and raises no event.
                if (TelvotecDevice.Laser is PriletraSystemsDevice)
                {
                    deviceType = DeviceTypes.Priletra_Systems_Laser;
                }
                else if (TelvotecDevice.Laser is TelvotecLaserDevice)
                {
                    deviceType = DeviceTypes.TELVOTEC_Laser;
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": unknown laser type");
                    return;
                }
            }
            else if (e.RowIndex == massNotifierRowIndex)
            {
                // The mass notifier row reports the MNS device type.
                deviceType = DeviceTypes.TELVOTEC_MNS;
            }
            else
            {
                return;
            }

            // Reached only when a row matched above, so deviceType is always assigned.
            ViewStatusEventArgs eventArgs = new ViewStatusEventArgs(deviceType);
            ViewStatus(this, eventArgs);
        }


        /// <summary>
        /// dataGridViewMain_CellMouseLeave is called to handle the mouse leave event for the specified cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewMain_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            const string methodName = "::dataGridViewMain_CellMouseLeave";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Restores the normal cursor when the pointer leaves any cell.
            Cursor = Cursors.Default;
        }


        /// <summary>
        /// dataGridViewMain_CellMouseEnter is called to hanldle the mouse enter event for the Grid View.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewMain_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            const string methodName = "::dataGridViewMain_CellMouseEnter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Shows the hand cursor when the row matches one of the index fields that
            // dataGridViewMain_CellClick checks.
            if (e.RowIndex == routerRowIndex ||
                e.RowIndex == panTiltRowIndex ||
                e.RowIndex == audioStreamerRowIndex ||
                e.RowIndex == audioAmplifierRowIndex ||
                e.RowIndex == cameraControllerRowIndex ||
                e.RowIndex == videoStreamerRowIndex ||
                e.RowIndex == serialPortServerRowIndex ||
                e.RowIndex == spotlightRowIndex ||
                e.RowIndex == laserRowIndex ||
                e.RowIndex == massNotifierRowIndex)
            {
                Cursor = Cursors.Hand;
            }
        }


        /// <summary>
        /// Dispose performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The details dialog is disposed and cleared whatever the value of disposing, before
            // the designer components.
            if (deviceDialogDetails != null && deviceDialogDetails.IsDisposed == false)
            {
                deviceDialogDetails.Dispose();
                deviceDialogDetails = null;
            }

            // Designer components are released only on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base dispose runs last, after this class's own resources are released.
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary>
        /// Designer container; it is released in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent is a required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
           Column3 = new DataGridViewTextBoxColumn();
            buttonDetails = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)DataGridViewMain).BeginInit();
            PanelMain.SuspendLayout();
            SuspendLayout();
            // 
            // LabelNotConnected
            // 
            LabelNotConnected.Location = new System.Drawing.Point(173, 200);
            // 
            // DataGridViewMain
            // 
            DataGridViewMain.ColumnHeadersHeight = 21;
            DataGridViewMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridViewMain.Columns.AddRange(new DataGridViewColumn[] { Column3 });
            DataGridViewMain.RowTemplate.Height = 24;
            DataGridViewMain.Size = new System.Drawing.Size(424, 214);
            DataGridViewMain.CellClick += new DataGridViewCellEventHandler(dataGridViewMain_CellClick);
            DataGridViewMain.CellMouseEnter += new DataGridViewCellEventHandler(dataGridViewMain_CellMouseEnter);
            DataGridViewMain.CellMouseLeave += new DataGridViewCellEventHandler(dataGridViewMain_CellMouseLeave);
            // 
            // Column1
            // 
            Column1.HeaderText = StringResourceManager.Instance.Device;
            // 
            // Column2
            // 
            Column2.HeaderText = StringResourceManager.Instance.Connected;
            // 
            // PanelMain
            // 
            PanelMain.Controls.Add(buttonDetails);
            PanelMain.Controls.SetChildIndex(buttonDetails, 0);
            PanelMain.Controls.SetChildIndex(LinkLabelWebPage, 0);
            PanelMain.Controls.SetChildIndex(LabelNotConnected, 0);
            PanelMain.Controls.SetChildIndex(ButtonConnect, 0);
            PanelMain.Controls.SetChildIndex(DataGridViewMain, 0);
            // 
            // Column3
            // 
            Column3.HeaderText = StringResourceManager.Instance.Error; 
            Column3.MinimumWidth = 20;
            Column3.Name = "Column3";
            Column3.ReadOnly = true;
            Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
           // 
            // buttonDetails
            // 
            buttonDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            buttonDetails.Location = new System.Drawing.Point(6, 386);
            buttonDetails.Name = "buttonDetails";
            buttonDetails.Size = new System.Drawing.Size(75, 23);
            buttonDetails.TabIndex = 36;
            buttonDetails.Text = StringResourceManager.Instance.Details;
            buttonDetails.UseVisualStyleBackColor = true;
            buttonDetails.Click += new System.EventHandler(buttonDetails_Click);
            // 
            // TelvotecUserControlStatus
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = className;
            ((System.ComponentModel.ISupportInitialize)DataGridViewMain).EndInit();
            PanelMain.ResumeLayout(false);
            PanelMain.PerformLayout();
            ResumeLayout(false);

        }

        /// <summary>
        /// Third grid column, with the Error header; the update methods write it at column index 2.
        /// </summary>
        private DataGridViewTextBoxColumn Column3;
        /// <summary>
        /// Opens or raises the device details dialog through buttonDetails_Click.
        /// </summary>
        private Button buttonDetails;

        #endregion

        #endregion
    }
}
