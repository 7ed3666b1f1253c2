/*
 * Shows a satellite terminal's status as a two-column name/value grid, with Reset, GPS and WiFi
 * buttons below it. The grid rows come from the private field enum, one per name in declaration
 * order, and each status property reads or writes the row whose index equals its enum value, so
 * the enum is the single map between properties and rows. When the base class reports a device
 * property change, HandleDevicePropertyChanged copies the terminal's values through those setters
 * and enables the buttons. OnDataGridViewStateChanged swaps the grid layout and the connect button
 * as the connection state changes. Reset is either handed to a DeviceReset subscriber or confirmed
 * and run here, and the GPS and WiFi buttons each keep one modeless dialog, which is disposed
 * along with the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RouterLibrary.Devices;

namespace RouterControls.UserControls
{
    [DefaultEvent("DeviceReset")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class SatelliteTerminalUserControlStatus : CommonControls.UserControls.DeviceUserControlStatus, ISatelliteTerminalUserControl
    {
        //---------------------------------------------------------------------------------------------
        //
        // Class name for debug
        //
        private const string className = "SatelliteTerminalUserControlStatus";

        //--------------------------------------------------------------------------------------------
        //
        // Events that get translated to and back from protocol - Do not change without due consideration
        //
        public event EventHandler DeviceReset;

        //---------------------------------------------------------------------------------------------
        //
        // Locals
        //
        private Forms.SatelliteTerminalDeviceDialogGpsLocationInformation satelliteTerminalDeviceDialogGpsLocationInformation = null;
        /// <summary>
        /// Each button keeps at most one live dialog of its kind in these fields. A field is
        /// refilled when it is null or the form has been disposed, and dispose() releases whatever
        /// the fields still hold and sets them back to null.
        /// </summary>
        private Forms.SatelliteTerminalDeviceDialogWifiConfiguration satelliteTerminalDeviceDialogWifiConfiguration = null;

        //---------------------------------------------------------------------------------------------
        //
        // Object that handles the Satellite Terminal via abstract network device
        //
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public ViasatTerminalNetworkDevice SatelliteTerminal
        {
            // Getter and setter share the base Device storage, so assigning here is the same as
            // assigning Device. The explicit cast gives null when Device is null and throws
            // InvalidCastException when Device holds some other device type.
            get { return (ViasatTerminalNetworkDevice)Device; }
            set { Device = value; }
        }

        //---------------------------------------------------------------------------------------------
        //
        // Interface properties
        //
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string Version
        {
            // Row index is the enum value cast to int, which matches row order because
            // InitializeDataGridView adds one row per enum name in that order; SW_Version is the
            // eighth member, value 7, so this reads and writes row 7. Unlike the other setters
            // this one is protected, so subclasses can write it too.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.SW_Version); }
            protected set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.SW_Version, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string ReceivedSignalStrength
        {
            // The stored text already carries the " dB" suffix added in
            // HandleDevicePropertyChanged, so the getter returns display text such as "-62 dB",
            // not a number.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.RSSI); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.RSSI, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public int ReceiveSignalQuality
        {
            // Int properties store value.ToString() in the cell and read it back through
            // GetDataGridViewRowInt; Rx_Quality is enum value 18, so this is row 18.
            get { return GetDataGridViewRowInt((int)SatelliteTerminalStatusFieldType.Rx_Quality); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Rx_Quality, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string NetworkRegistrationState
        {
            // Holds the enum name text produced by ToString in HandleDevicePropertyChanged, so
            // callers get that name as a string rather than a typed value.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Network_Registration_State); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Network_Registration_State, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string NetworkRegistrationMode
        {
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Network_Registration_Mode); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Network_Registration_Mode, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string SerialNumber
        {
            // Property name and row label differ: this writes the row labelled "FTI Number" (index
            // 8).
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.FTI_Number); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.FTI_Number, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string ManufacturerIdentification
        {
            // Manufacturer_ID is index 9, directly after FTI_Number, and the next three identity
            // rows follow it in enum order.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Manufacturer_ID); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Manufacturer_ID, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string ModelIdentification
        {
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Model_ID); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Model_ID, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public bool OverTemperature
        {
            // Bool setters store bool.ToString(), which is "True" or "False", and the getter
            // converts that cell text back through GetDataGridViewRowBoolean.
            get { return GetDataGridViewRowBoolean((int)SatelliteTerminalStatusFieldType.Over_Temp); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Over_Temp, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string PdpAddress
        {
            // PDP_Address is index 3, near the top of the grid, even though this property is
            // declared much further down; only the enum order decides where a row appears.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.PDP_Address); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.PDP_Address, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string RevisionIdentification
        {
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Revision_ID); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Revision_ID, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string RxBeamConfiguration
        {
            // Writes the row labelled "Beam Type" (index 19); the property and the label use
            // different names.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Beam_Type); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Beam_Type, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public int RxChain
        {
            get { return GetDataGridViewRowInt((int)SatelliteTerminalStatusFieldType.Rx_Chain); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Rx_Chain, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public bool TerminalTransmitInhibited
        {
            // Tx_Inhibited is index 21 and uses the same "True"/"False" text round trip as the
            // other bool rows.
            get { return GetDataGridViewRowBoolean((int)SatelliteTerminalStatusFieldType.Tx_Inhibited); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Tx_Inhibited, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string Esn0
        {
            // Targets the EsNo row (index 12), the only row whose label InitializeDataGridView
            // overrides, showing "Es/No". The value includes the " dB" suffix.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.EsNo); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.EsNo, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public int ForwardLinkFrequencyOffset
        {
            // Offset values are stored as whole numbers, since the setter formats the int with
            // ToString and the getter parses the cell back as an int.
            get { return GetDataGridViewRowInt((int)SatelliteTerminalStatusFieldType.Forward_Link_Frequency_Offset); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Forward_Link_Frequency_Offset, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public int ForwardLinkDropped
        {
            get { return GetDataGridViewRowInt((int)SatelliteTerminalStatusFieldType.Rx_Dropped); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Rx_Dropped, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public double Altitude
        {
            // Double setters format with double.ToString(), which follows the current thread
            // culture, so the decimal separator shown depends on that culture.
            get { return GetDataGridViewRowDouble((int)SatelliteTerminalStatusFieldType.Altitude); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Altitude, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public double Latitude
        {
            get { return GetDataGridViewRowDouble((int)SatelliteTerminalStatusFieldType.Latitude); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Latitude, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public bool GpsLock
        {
            // GPS_Fix is index 26, after Longitude, even though this property is declared between
            // Latitude and Longitude; grid order follows the enum, not the order of the property
            // declarations.
            get { return GetDataGridViewRowBoolean((int)SatelliteTerminalStatusFieldType.GPS_Fix); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.GPS_Fix, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public double Longitude
        {
            get { return GetDataGridViewRowDouble((int)SatelliteTerminalStatusFieldType.Longitude); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Longitude, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string LoginState
        {
            // LoginState is stored in the row labelled "Net Status" (index 5) as the ToString name
            // of the statistics login state.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Net_Status); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Net_Status, value); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string ReturnLinkTransmitBackoff
        {
            // Writes the row labelled "Tx Attenuation" (index 14); the stored text carries a " dB"
            // suffix.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Tx_Attenuation); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Tx_Attenuation, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public int SymRateOffset
        {
            // Sym_Rate_Offset is index 16 and holds the statistics symbol rate offset as int text.
            get { return GetDataGridViewRowInt((int)SatelliteTerminalStatusFieldType.Sym_Rate_Offset); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Sym_Rate_Offset, value.ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public string Timestamp
        {
            // Timestamp is the last enum member, index 27, so the status grid has 28 rows; the
            // text comes from the statistics Timestamp's ToString.
            get { return GetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Timestamp); }
            private set { SetDataGridViewRowValue((int)SatelliteTerminalStatusFieldType.Timestamp, value); }
        }

        //---------------------------------------------------------------------------------------------
        //
        // Display Table
        //
        private enum SatelliteTerminalStatusFieldType
        {
            /// <summary>
            /// Each member's position is both its row index and its label source, because
            /// InitializeDataGridView turns each name into a label by replacing '_' with ' '.
            /// Inserting, removing or reordering members shifts every later row and renames labels.
            /// Connection_State, IP_Address and Port have no property in this class, and no member
            /// shown here writes them.
            /// </summary>
            Connection_State,
            IP_Address,
            Port,
            PDP_Address,
            Network_Registration_State,
            Net_Status,
            Network_Registration_Mode,
            SW_Version,
            FTI_Number,
            Manufacturer_ID,
            Model_ID,
            Revision_ID,
            EsNo,
            Forward_Link_Frequency_Offset,
            Tx_Attenuation,
            Rx_Dropped,
            Sym_Rate_Offset,
            /// <summary>
            /// RSSI is value 17, so ReceivedSignalStrength reads and writes row 17.
            /// </summary>
            RSSI,
            Rx_Quality,
            Beam_Type,
            Rx_Chain,
            Tx_Inhibited,
            Over_Temp,
            Altitude,
            Latitude,
            Longitude,
            GPS_Fix,
            /// <summary>
            /// No member has an explicit value, so values run 0 to 27 in declaration order, which
            /// is the order that Enum.GetNames returns them in.
            /// </summary>
            Timestamp,
        };

        //------------------------------------------------------------------------------------------
        //
        // Event handlers
        //
        private FormClosedEventHandler eventHandlerDeviceDialogCommunicationTimeoutFormClosed = null;

        //---------------------------------------------------------------------------------------------
        //
        // Constructor
        //
        public SatelliteTerminalUserControlStatus()
            : base()
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "SatelliteTerminalUserControlStatus";
            // Traces entry at Verbose level. InitializeComponent must run before initializeLocale,
            // because initializeLocale writes the Text of buttons that InitializeComponent
            // creates, replacing their fixed designer captions.
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Initialize localized strings
            //
            initializeLocale();

            //
            // Setup default properties
            //
            WebPageEnabled = true;
            // 80 is the standard HTTP port, used by the base class web page settings that this
            // control switches on for the LinkLabelWebPage link.
            WebPagePort = 80;

            //
            // Setup event handlers
            //
            eventHandlerDeviceDialogCommunicationTimeoutFormClosed = new FormClosedEventHandler(messageDialog_FormClosed);

            //
            // Set text
            //
            LinkLabelWebPage.Text = CommonControls.StringResourceManager.Instance.OpenConfigurationWebPage;
        }

        //---------------------------------------------------------------------------------------------
        //
        // Overridables for device change
        //
        protected override void HandleDeviceChanged()
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "HandleDeviceChanged";
            // Adds only the entry trace; all device change handling is left to the base
            // implementation.
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // Call base class functionality
            //
            base.HandleDeviceChanged();
        }

        //---------------------------------------------------------------------------------------------
        //
        // Overridables for device property changes
        //
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "HandleDevicePropertyChanged";
            // The base handler runs first; this override then guards on the terminal state and, if
            // the guard passes, refreshes every status row from the terminal.
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // Call base class functionality
            //
            base.HandleDevicePropertyChanged(propertyName);

            //
            // Double check for a valid satellite terminal
            //
            if ((null == SatelliteTerminal) || (null == Parent) ||
                (false == Parent.Visible) ||
                (SatelliteTerminal.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected))
            {
                // A missing terminal, a missing or hidden parent, or any state other than
                // Connected disables all three buttons and returns before the grid is touched, so
                // the grid keeps whatever text it last held.
                SetControlEnableState(buttonReset, false);
                SetControlEnableState(buttonGps, false);
                SetControlEnableState(buttonWiFi, false);
                return;
            }
            else
            {
                // Reset is enabled as soon as the guard passes. GPS and WiFi are enabled only
                // further down, when their data exists. Once enabled, they stay enabled while
                // connected, until the guard or OnDataGridViewStateChanged turns them off.
                SetControlEnableState(buttonReset, true);
            }

            //
            // Setup data grid view according to current satellite terminal status
            //
            Version = SatelliteTerminal.DeviceVersion;
            // String concatenation appends the unit to the raw value; a value of -62 becomes "-62
            // dB".
            ReceivedSignalStrength = SatelliteTerminal.ReceivedSignalStrength + " dB";
            ReceiveSignalQuality = SatelliteTerminal.ReceiveSignalQuality;
            NetworkRegistrationState = SatelliteTerminal.NetworkRegistrationState.ToString();
            NetworkRegistrationMode = SatelliteTerminal.NetworkRegistrationMode.ToString();
            SerialNumber = SatelliteTerminal.SerialNumber;
            ManufacturerIdentification = SatelliteTerminal.ManufacturerIdentification;
            ModelIdentification = SatelliteTerminal.ModelIdentification;
            OverTemperature = SatelliteTerminal.OverTemperature;
            PdpAddress = SatelliteTerminal.PdpAddress.ToString();
            RevisionIdentification = SatelliteTerminal.RevisionIdentification;
            RxBeamConfiguration = SatelliteTerminal.RxBeamConfiguration;
            RxChain = SatelliteTerminal.RxChain;
            TerminalTransmitInhibited = SatelliteTerminal.TerminalTransmitInhibited;

            // Statistics are read once into a local so that every field below comes from the same
            // object. When it is null, the statistics rows keep their previous text, which is the
            // empty value after a rebuild.
            RouterLibrary.Protocol.Viasat.TerminalStatisticsType terminalStatisticsType = SatelliteTerminal.TerminalStatistics;
            if (terminalStatisticsType != null)
            {
                // The unit is appended to Es/No here, as it is for the signal strength and the
                // transmit backoff.
                Esn0 = terminalStatisticsType.Esn0 + " dB";
                ForwardLinkFrequencyOffset = terminalStatisticsType.ForwardLinkFrequencyOffset;
                ForwardLinkDropped = terminalStatisticsType.ForwardLinkDropped;
                Altitude = terminalStatisticsType.GpsAltitude;
                Latitude = terminalStatisticsType.GpsLatitude;
                GpsLock = terminalStatisticsType.GpsLock;
                Longitude = terminalStatisticsType.GpsLongitude;
                LoginState = terminalStatisticsType.LoginState.ToString();
                ReturnLinkTransmitBackoff = terminalStatisticsType.ReturnLinkTransmitBackoff + " dB";
                SymRateOffset = terminalStatisticsType.SymRateOffset;
                Timestamp = terminalStatisticsType.Timestamp.ToString();
            }

            // GPS and WiFi become clickable only when the terminal has the matching data, so their
            // dialogs are not opened without data to show.
            if (SatelliteTerminal.GpsLocationInformation != null)
                SetControlEnableState(buttonGps, true);
            if (SatelliteTerminal.WiFiConfiguration != null)
                SetControlEnableState(buttonWiFi, true);

            // Each column gets half the grid width, using integer division: with the designer's
            // 424 px grid both columns are 212 px, and a 425 px grid also gives 212. This is
            // redone on every update so that the widths follow later resizes.
            foreach (DataGridViewColumn column in DataGridViewMain.Columns)
                column.Width = DataGridViewMain.Width / 2;
        }

        //---------------------------------------------------------------------------------------------
        //
        // Overridables for initializing data grid view
        //
        protected override void InitializeDataGridView()
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "InitializeDataGridView";
            // Rebuilds the whole grid from the enum. Values start empty and are filled later by
            // HandleDevicePropertyChanged.
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // Setup row template
            //
            DataGridViewMain.Rows.Clear();

            //
            // Initialize from enumerations
            //
            string[] s = Enum.GetNames(typeof(SatelliteTerminalStatusFieldType));
            // Clearing the rows first makes each new row's index equal indexEnumeration, which is
            // exactly the enum value the property accessors cast to int.
            for (int indexEnumeration = 0; indexEnumeration < s.Length; indexEnumeration++)
            {
                // Labels come from enum names, e.g. "Network_Registration_State" becomes "Network
                // Registration State". EsNo has no underscore to replace, so it gets the explicit
                // label "Es/No"; comparing the index against the enum value works because index
                // and value coincide.
                string text = String.Empty;
                if (indexEnumeration == (int)SatelliteTerminalStatusFieldType.EsNo)
                    text = "Es/No";
                else
                    text = s[indexEnumeration].Replace('_', ' ');
                // Each row is a label cell and an empty value cell, matching the two columns that
                // are sized to half width each.
                DataGridViewMain.Rows.Add(new object[] { text, String.Empty });
            }

            //
            // Resize rows
            //
            AutoSizeDataGridViewHeight();
        }

        //---------------------------------------------------------------------------------------------
        //
        // Handle data grid view size and data state change events
        //
        protected override void OnDataGridViewStateChanged()
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "OnDataGridViewStateChanged";
            // Called by the base class when DataGridViewState changes. It picks the connect
            // button's text and enable state, which buttons are disabled, and which grid layout to
            // build.
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // Process what user control is to show
            //
            switch (DataGridViewState)
            {
                // While a connection attempt is still in progress the button is labelled
                // Disconnect; otherwise it reads Connect.
                case CommonControls.UserControls.DeviceUserControlDataGridView.DataGridViewStateType.Not_Connected:
                    if (Device.ConnectionState == CommonLibrary.Devices.ConnectionStateType.Connecting)
                        SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Disconnect);
                    else
                        SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Connect);
                    SetControlEnableState(buttonGps, false);
                    SetControlEnableState(buttonWiFi, false);
                    SetControlEnableState(ButtonConnect, true);
                    // Calls the base InitializeDataGridView explicitly, skipping this class's
                    // override, so the not-connected view uses the base grid layout instead of the
                    // 28 status rows.
                    base.InitializeDataGridView();
                    break;
                case CommonControls.UserControls.DeviceUserControlDataGridView.DataGridViewStateType.Connected:
                    SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Disconnect);
                    SetControlEnableState(ButtonConnect, true);
                    // Calls the override, which rebuilds the 28 status rows with empty values. GPS
                    // and WiFi are not enabled here; that waits for HandleDevicePropertyChanged to
                    // find data.
                    InitializeDataGridView();
                    break;
                // Any other state disables GPS, WiFi and Connect, empties the grid, and resizes it
                // to the empty content.
                default:
                    SetControlEnableState(buttonGps, false);
                    SetControlEnableState(buttonWiFi, false);
                    SetControlEnableState(ButtonConnect, false);
                    DataGridViewMain.Rows.Clear();
                    AutoSizeDataGridViewHeight();
                    break;
            }
        }

        //---------------------------------------------------------------------------------------------
        //
        // Routines and functions
        //
        private void initializeLocale()
        {
            // Replaces the designer captions with strings looked up by key, so the button text
            // follows the resource strings.
            buttonGps.Text = CommonControls.StringResourceManager.GetString("StringGPS");
            buttonWiFi.Text = CommonControls.StringResourceManager.GetString("StringWiFi");
            buttonReset.Text = CommonControls.StringResourceManager.GetString("StringReset");
        }

        /// <summary>
        /// Separate from Dispose(bool), and called from it after the base cleanup. It disposes the
        /// dialogs opened with Show, which the designer container does not track, and nulls the
        /// fields so a repeat call does nothing.
        /// </summary>
        private void dispose()
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "dispose";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // Dispose of child forms
            //
            if (satelliteTerminalDeviceDialogGpsLocationInformation != null)
            {
                satelliteTerminalDeviceDialogGpsLocationInformation.Dispose();
                satelliteTerminalDeviceDialogGpsLocationInformation = null;
            }
            if (satelliteTerminalDeviceDialogWifiConfiguration != null)
            {
                satelliteTerminalDeviceDialogWifiConfiguration.Dispose();
                satelliteTerminalDeviceDialogWifiConfiguration = null;
            }
        }

        //---------------------------------------------------------------------------------------------
        //
        // Event Handlers
        //
        private void SatelliteTerminalUserControlStatus_Load(object sender, EventArgs e)
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "SatelliteTerminalUserControlStatus_Load";
            // Applies the same half-width column split that HandleDevicePropertyChanged applies
            // after each refresh.
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            foreach (DataGridViewColumn column in DataGridViewMain.Columns)
                column.Width = DataGridViewMain.Width / 2;
        }

        /// <summary>
        /// Reset has two paths: hand the request to a DeviceReset subscriber, or confirm it with
        /// the user and reboot the terminal here, blocking on a progress dialog.
        /// </summary>
        private void buttonDeviceReset_Click(object sender, EventArgs e)
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "buttonDeviceReset_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            //
            // If the user control is parented to a wrapper then it should be handling the reset,
            // otherwise handle it ourselves.
            //
            if (DeviceReset != null)
            {
                // Raises DeviceReset with the terminal as sender and null event args. While any
                // handler is subscribed, the local confirmation, reboot and progress dialog are
                // skipped entirely.
                DeviceReset(SatelliteTerminal, null);
            }
            else
            {
                //
                // Confirm, will kill communications with all devices connected
                //
                string captionBox = "Device Reset";
                // The warning text names the terminal through DeviceDescription in both sentences.
                string textBox = "Are you sure you want to reset the " + SatelliteTerminal.DeviceDescription + "?" + Environment.NewLine +
                    "If you proceed you will not be able to communicate with the " + SatelliteTerminal.DeviceDescription +
                        " and all devices connected to it (e.g. Pan-Tilt, Audio Streamer, etc)" +
                        " until the reset is complete." + Environment.NewLine +
                    "Do you wish to proceed?";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Exclamation;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                // Any result other than Yes, including No or closing the box, returns before
                // Reboot is called.
                if (ShowMessageDialog(textBox, captionBox,
                    messageBoxButton, messageBoxIcon) != DialogResult.Yes)
                    return;
                // Reboot is issued only after an explicit Yes.
                SatelliteTerminal.Reboot();

                //
                // Message that the terminal will reset and wait in the main thread thereon
                //
                this.Cursor = Cursors.WaitCursor;
                // The wait cursor is set and the UI thread sleeps 100 ms before the progress
                // dialog opens.
                System.Threading.Thread.Sleep(100);
                // Progress length is DeviceResetTimerInterval divided by 1000 and truncated to
                // int: 90000 gives 90, 1500 gives 1, and any value under 1000 gives 0.
                CommonControls.Forms.DialogProgress dialogProgress = new CommonControls.Forms.DialogProgress("Waiting for " + SatelliteTerminal.DeviceDescription + " to reset...", false, (int)(SatelliteTerminal.DeviceResetTimerInterval / 1000d));
                SetChildFormStartPosition(dialogProgress);
                dialogProgress.TimerProgressStart();
                // ShowDialog is modal, so the following lines run only after the dialog closes. A
                // form shown with ShowDialog is not disposed on close, hence the explicit Dispose,
                // and the cursor is restored only after that.
                dialogProgress.ShowDialog();
                dialogProgress.Dispose();
                dialogProgress = null;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens the GPS dialog modelessly, or brings the existing one forward, so repeated clicks
        /// never create a second window.
        /// </summary>
        private void buttonGpsDetails_Click(object sender, EventArgs e)
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "buttonGpsDetails_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            // A form opened with Show is disposed when the user closes it, so a closed dialog is
            // replaced by a new one rather than reused.
            if (satelliteTerminalDeviceDialogGpsLocationInformation == null || satelliteTerminalDeviceDialogGpsLocationInformation.IsDisposed)
            {
                satelliteTerminalDeviceDialogGpsLocationInformation = new Forms.SatelliteTerminalDeviceDialogGpsLocationInformation();
                // The dialog takes this control's Font, and its start position is set before Show
                // so that it opens in the intended place.
                satelliteTerminalDeviceDialogGpsLocationInformation.Font = this.Font;
                SetChildFormStartPosition(satelliteTerminalDeviceDialogGpsLocationInformation);
                // The terminal is assigned before Show, so the dialog has its data source when it
                // first appears.
                satelliteTerminalDeviceDialogGpsLocationInformation.SatelliteTerminal = SatelliteTerminal;
                satelliteTerminalDeviceDialogGpsLocationInformation.Show();
            }
            else
            {
                // An open dialog is raised in the z-order rather than duplicated.
                satelliteTerminalDeviceDialogGpsLocationInformation.BringToFront();
            }
        }

        private void buttonWifiDetails_Click(object sender, EventArgs e)
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "buttonWifiDetails_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            // Follows the GPS dialog pattern: a new dialog when the field is null or the form has
            // been disposed after closing, otherwise the existing one is brought to the front.
            if (satelliteTerminalDeviceDialogWifiConfiguration == null || satelliteTerminalDeviceDialogWifiConfiguration.IsDisposed)
            {
                satelliteTerminalDeviceDialogWifiConfiguration = new Forms.SatelliteTerminalDeviceDialogWifiConfiguration();
                satelliteTerminalDeviceDialogWifiConfiguration.Font = this.Font;
                SetChildFormStartPosition(satelliteTerminalDeviceDialogWifiConfiguration);
                // The WiFi dialog gets the same terminal instance that this control displays.
                satelliteTerminalDeviceDialogWifiConfiguration.SatelliteTerminal = SatelliteTerminal;
                satelliteTerminalDeviceDialogWifiConfiguration.Show();
            }
            else
            {
                satelliteTerminalDeviceDialogWifiConfiguration.BringToFront();
            }
        }

        /// <summary>
        /// Disposes a closed communication-timeout dialog; any other sender type is logged and
        /// ignored.
        /// </summary>
        private void messageDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            //
            // Function Entry Message
            //
            string thisMethodName = className + STR_MethodSeparator + "messageDialog_FormClosed";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                thisMethodName);

            // The as-cast gives null for any sender that is not a
            // DeviceDialogCommunicationTimeout, which leads to the warning branch below.
            CommonControls.Forms.DeviceDialogCommunicationTimeout messageDialog = sender as CommonControls.Forms.DeviceDialogCommunicationTimeout;
            if (messageDialog == null)
            {
                // The warning is tagged with the EnterExitMethod level, the same level the entry
                // trace uses.
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                    (int)CommonLibrary.Debugging.TraceLevelType.EnterExitMethod,
                    thisMethodName + ": messageDialog == null");
                return;
            }

            // Disposing in FormClosed releases the dialog as soon as it is closed.
            messageDialog.Dispose();
        }

        //---------------------------------------------------------------------------------------------
        //
        // Dispose of resources
        //
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on the disposing path. The base cleanup then
            // runs, and dispose() runs after it on either path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            //
            // Base class clean up
            //
            base.Dispose(disposing);

            //
            // Dispose of sub-controls not made by designer
            //
            dispose();
        }
    }
}
