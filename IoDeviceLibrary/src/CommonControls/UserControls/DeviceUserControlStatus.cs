/*
 * Shows a device's connection state and address in a three-row grid, with a Connect/Disconnect
 * button and a link that opens the device's web page in an external browser.
 * HandleDevicePropertyChanged is the main update path: it reads the Device, sets the button text
 * and enable state and the link's visibility, then writes the row values through the
 * ConnectionState, IpAddress and Port properties. Those properties read and write grid rows by
 * index, so they depend on InitializeDataGridView having added the rows in the order of
 * NetworkDeviceStatusFieldType. The web page URI is built from IpAddress and WebPagePort and is
 * shared by the link click, its tooltip and the optional dialogWebBrowser. The Connect button
 * raises ButtonConnectClick when it has subscribers; otherwise it connects or closes the device
 * itself.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
    [DefaultEventAttribute("ButtonConnectClick")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class DeviceUserControlStatus : DeviceUserControlDataGridView
    {
        /// <summary>
        /// Prefix for every trace message written by this class.
        /// </summary>
        private const string className = "DeviceUserControlStatus";

        /// <summary>
        /// The values double as grid row indices (Connection_State 0, IP_Address 1, Port 2). For
        /// serial devices rows 1 and 2 hold the port name and the port settings instead.
        /// </summary>
        public enum NetworkDeviceStatusFieldType
        {
            Connection_State,
            IP_Address,
            Port,
        }

        private const int toolTipOffsetX = 0;
        /// <summary>
        /// The tooltip appears at the cursor's X and 32 pixels below the cursor's Y, in this
        /// control's client coordinates.
        /// </summary>
        private const int toolTipOffsetY = 32;

        /// <summary>
        /// Optional embedded browser; UpdateDialogWebBrowser and dispose do nothing while it is
        /// null or already disposed.
        /// </summary>
        private CommonControls.Forms.DialogWebBrowser dialogWebBrowser;

        /// <summary>
        /// When it has any subscriber, the button only raises this event and skips the built-in
        /// connect and close logic.
        /// </summary>
        public event EventHandler ButtonConnectClick;

        /// <summary>
        /// Port appended to the web page URI; 0 means the URI gets no port suffix.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected int WebPagePort { get; set; }

        /// <summary>
        /// Gates the link's visibility and its click and hover handlers;
        /// HandleDevicePropertyChanged clears it for serial devices.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool WebPageEnabled { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionStateType ConnectionState
        {
            get
            {
                // Converts the displayed text back to the enum by turning spaces into underscores,
                // so a cell holding "Not Connected" parses as Not_Connected. Enum.Parse throws
                // when the text matches no member name.
                string value = GetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Connection_State ).Replace( ' ', '_' );
                ConnectionStateType state
                    = (ConnectionStateType)Enum.Parse( typeof( ConnectionStateType ), value );
                return state;
            }
            protected set
            {
                // Only Cannot_Connect marks the row with the error state; the other three handled
                // values clear it, and any other value leaves the row unchanged.
                if( value == ConnectionStateType.Cannot_Connect )
                {
                    SetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Connection_State,
                        StringResourceManager.Instance.GetConnectionStateString( value ) );
                    SetDataGridViewRowErrorState( (int)NetworkDeviceStatusFieldType.Connection_State );
                }
                else if( value == ConnectionStateType.Connected )
                {
                    SetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Connection_State,
                        StringResourceManager.Instance.GetConnectionStateString( value ) );
                    ClearDataGridViewRowErrorState( (int)NetworkDeviceStatusFieldType.Connection_State );
                }
                else if( value == ConnectionStateType.Connecting )
                {
                    SetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Connection_State,
                        StringResourceManager.Instance.GetConnectionStateString( value ) );
                    ClearDataGridViewRowErrorState( (int)NetworkDeviceStatusFieldType.Connection_State );
                }
                else if( value == ConnectionStateType.Not_Connected )
                {
                    // Not_Connected shows the NotConnected resource string directly instead of
                    // going through GetConnectionStateString.
                    SetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Connection_State,
                        StringResourceManager.Instance.NotConnected );
                    ClearDataGridViewRowErrorState( (int)NetworkDeviceStatusFieldType.Connection_State );
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string IpAddress
        {
            get
            {
                // For serial devices this row holds the port name.
                return GetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.IP_Address );
            }
            protected set
            {
                SetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.IP_Address, value );
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Port
        {
            get
            {
                // For serial devices this row holds the comma-separated port settings string built
                // in HandleDevicePropertyChanged.
                return GetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Port );
            }
            protected set
            {
                SetDataGridViewRowValue( (int)NetworkDeviceStatusFieldType.Port, value );
            }
        }


        public DeviceUserControlStatus()
        {
            string method = "::DeviceUserControlStatus";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            // Must run first; the lines below use the controls it creates.
            InitializeComponent();

            // Replaces the designer's link text with the configuration web page text.
            LinkLabelWebPage.Text = StringResourceManager.Instance.OpenConfigurationWebPage;

            // Row colours for the error, warning and default states.
            ErrorColor = Color.Red;
            WarningColor = Color.Yellow;
            DefaultColor = Color.White;

            dialogWebBrowser = null;
        }


        protected override void HandleDevicePropertyChanged( string propertyName )
        {
            string method = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            // The base handler runs first, and the web browser update runs before the visibility
            // guard below, so it still happens while the control is hidden.
            base.HandleDevicePropertyChanged( propertyName );

            UpdateDialogWebBrowser();

            // The property setters below write rows by index, so nothing is updated while the
            // parent is hidden or the grid has no rows.
            if( Parent == null || !Parent.Visible || DataGridViewMain == null || DataGridViewMain.RowCount <= 0 )
                return;

            // Defaults that are written when Device is null: Not_Connected, an empty address, port
            // "0" and web page port 0.
            ConnectionStateType   newConnectionState = ConnectionStateType.Not_Connected;
            string                newIpAddress = string.Empty;
            string                newPort = "0";
            int                   newWebPagePort = 0;
            if( Device != null )
            {
                Enable();

                newConnectionState = Device.ConnectionState;

                INetworkDevice networkDevice = Device as INetworkDevice;
                // A network device supplies address and ports; otherwise a serial device supplies
                // port name and settings; a device that is neither keeps the defaults.
                if( networkDevice != null )
                {
                    newIpAddress = networkDevice.RemoteIpAddress;
                    newPort = networkDevice.RemotePort.ToString();
                    newWebPagePort = networkDevice.WebPagePort;
                }
                else 
                {
                    ISerialDevice serialDevice = Device as ISerialDevice;
                    if( serialDevice != null )
                    {
                        newIpAddress = serialDevice.PortName;
                        // For example 9600 baud, 8 data bits, no parity, one stop bit and no
                        // handshake yield "9600, 8, None, One, None".
                        newPort = serialDevice.BaudRate.ToString() + ", "
                            + serialDevice.DataBits.ToString() + ", "
                            + serialDevice.Parity.ToString() + ", "
                            + serialDevice.StopBits.ToString() + ", "
                            + serialDevice.Handshake.ToString();
                        newWebPagePort = 0;
                        // Only the serial branch changes WebPageEnabled; for network devices it
                        // keeps its current value.
                        WebPageEnabled = false;
                    }
                }

                SetControlEnableState( ButtonConnect , true );
                // The button offers Connect while the device reports NotConnected and Disconnect
                // otherwise.
                if( Device.NotConnected )
                {
                    SetControlText( ButtonConnect , StringResourceManager.Instance.Connect );
                }
                else
                {
                    SetControlText( ButtonConnect , StringResourceManager.Instance.Disconnect );
                }
                SetControlVisibleState( LinkLabelWebPage , WebPageEnabled );
            }
            else
            {
                // Without a device the grid is disabled, the button is disabled and reset to
                // Connect, and the link is hidden.
                Disable();
                SetControlEnableState( ButtonConnect , false );
                SetControlText( ButtonConnect , StringResourceManager.Instance.Connect );
                SetControlVisibleState( LinkLabelWebPage , false );
            }

            // Row values are written last, through the property setters, which also apply the
            // error state for Cannot_Connect.
            ConnectionState      = newConnectionState;
            IpAddress            = newIpAddress;
            Port                 = newPort;
            WebPagePort          = newWebPagePort;
        }

        protected override void InitializeDataGridView()
        {
            string method = "::InitializeDataGridView";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            try
            {
                // Rows are cleared and re-added so their order always matches
                // NetworkDeviceStatusFieldType.
                DataGridViewMain.Rows.Clear();

                if( Device is INetworkDevice )
                {
                    // Network layout: status, IP address, control port.
                    DataGridViewMain.Rows.Add( new object[] { StringResourceManager.Instance.ConnectionStatus , string.Empty } );
                    DataGridViewMain.Rows.Add( new object[] { StringResourceManager.Instance.IpAddress , string.Empty } );
                    DataGridViewMain.Rows.Add( new object[] { StringResourceManager.Instance.ControlPort , string.Empty } );
                }
                else
                {
                    // Every other device, including a null Device, gets the serial layout: status,
                    // port name, port settings.
                    DataGridViewMain.Rows.Add( new object[] { StringResourceManager.Instance.ConnectionStatus , string.Empty } );
                    DataGridViewMain.Rows.Add( new object[] { StringResourceManager.Instance.PortName , string.Empty } );
                    DataGridViewMain.Rows.Add( new object[] { StringResourceManager.Instance.PortSettings , string.Empty } );
                }

                AutoSizeDataGridViewHeight();
            }
            catch( Exception ex )
            {
                // Failures are logged and swallowed, which can leave the grid with fewer than
                // three rows.
                Debugging.TRACE_EVENT( TraceEventType.Error , 2 , className + method + ": " + ex.ToString() );
            }
        }

        protected override void OnDataGridViewStateChanged()
        {
            string method = "::OnDataGridViewStateChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            // Connected and Not_Connected keep the button enabled; any other state disables it and
            // rebuilds the rows.
            switch( DataGridViewState )
            {
                case DataGridViewStateType.Connected:
                    SetControlText( ButtonConnect , StringResourceManager.Instance.Disconnect );
                    SetControlEnableState( ButtonConnect , true );
                    break;
                case DataGridViewStateType.Not_Connected:
                    // While the device is still connecting, the button keeps offering Disconnect.
                    if( Device.ConnectionState == ConnectionStateType.Connecting )
                    {
                        SetControlText( ButtonConnect , StringResourceManager.Instance.Disconnect );
                    }
                    else
                    {
                        SetControlText( ButtonConnect , StringResourceManager.Instance.Connect );
                    }
                    SetControlEnableState( ButtonConnect , true );
                    break;
                default:
                    SetControlEnableState( ButtonConnect , false );
                    InitializeDataGridView();
                    break;
            }
        }

        protected void UpdateDialogWebBrowser()
        {
            string method = "::UpdateDialogWebBrowser";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            // Without an open dialog there is nothing to update.
            if( dialogWebBrowser == null || dialogWebBrowser.IsDisposed )
                return;

            INetworkDevice networkDevice = Device as INetworkDevice;
            if( networkDevice == null )
            {
                // A non-network device has no web page, so the dialog is sent to the "blank" home
                // address.
                dialogWebBrowser.HomeUri = "blank";
                dialogWebBrowser.Navigate( dialogWebBrowser.HomeUri );
                return;
            }

            // Refreshes the address row and WebPagePort from the device before the URI is built
            // from them.
            IpAddress = networkDevice.RemoteIpAddress;
            WebPagePort = networkDevice.WebPagePort;

            string uriText = GetWebPageUriText();

            if( !string.IsNullOrEmpty( uriText ) )
            {
                // Navigates only when the URI has changed, so repeated property changes with the
                // same address do not reload the page.
                if( dialogWebBrowser.HomeUri != uriText )
                {
                    dialogWebBrowser.HomeUri = uriText;
                    dialogWebBrowser.Navigate( dialogWebBrowser.HomeUri );
                }
            }
        }

        /// <summary>
        /// Virtual, so a derived control can build a different URI; returns an empty string for a
        /// non-network device.
        /// </summary>
        protected virtual string GetWebPageUriText()
        {
            string method = "::GetWebPageUriText";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            INetworkDevice networkDevice = Device as INetworkDevice;
            if( networkDevice == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error , 2 , className + method );
                return string.Empty;
            }

            string address = IpAddress;
            if( string.IsNullOrEmpty( address ) )
            {
                address = networkDevice.RemoteIpAddress;
            }
           
            string uriText = "http://" + address;
            if( WebPagePort != 0 )
            {
                uriText = uriText + ":" + WebPagePort.ToString();
            }

            return uriText;
        }

        protected override void OnLayout( LayoutEventArgs e )
        {
            string method = "::OnLayout";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            base.OnLayout( e );

            if( LabelNotConnected != null )
            {
                // Centres the label in the control. With the designer sizes, 565 by 507 and a 102
                // by 17 label, integer division gives X = 282 - 51 = 231 and Y = 253 - 8 = 245.
                Point location = new Point( (this.Size.Width / 2) - LabelNotConnected.Size.Width / 2 ,
                    (this.Size.Height / 2 ) - LabelNotConnected.Size.Height / 2 );
                // Reassigns the location only when it differs from the current one.
                if( LabelNotConnected.Location != location )
                {
                    LabelNotConnected.Location = location;
                }
            }
        }

        /// <summary>
        /// Called from the designer's Dispose after base.Dispose; releases the browser dialog and
        /// clears the reference.
        /// </summary>
        private void dispose()
        {
            string method = "::dispose";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            if( dialogWebBrowser != null && !dialogWebBrowser.IsDisposed )
            {
                dialogWebBrowser.Dispose();
                dialogWebBrowser = null;
            }
        }


        private void startBrowserProcess()
        {
            string method = "::startBrowserProcess";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            // Builds the URI once, before the loop, so every retry starts the same URI.
            bool retry = false;
            string uriText = GetWebPageUriText();
            do
            {
                try
                {
                    // Starting a process with a URL opens it in the system's default handler.
                    System.Diagnostics.Process.Start( uriText );
                    retry = false;
                }
                catch( Exception ex )
                {
                    string caption = "Process Failed";
                    MessageBoxIcon messageBoxIcon = MessageBoxIcon.Error;
                    MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;
                    string messageText = "The process failed to start. Would you like to try it again?"
                        + Environment.NewLine
                        + ex.ToString();
                    // Yes retries the start, No ends the loop; the message shows the full
                    // exception text.
                    DialogResult result = ShowMessageDialog( messageText , caption , messageBoxButtons , messageBoxIcon );
                    if( result == DialogResult.Yes )
                    {
                        retry = true;
                    }
                    else
                    {
                        retry = false;
                    }
                }
            }
            while( retry == true );
        }
        
        #region Events
        private void linkLabelWebPage_LinkClicked( object sender , LinkLabelLinkClickedEventArgs e )
        {
            string method = "::linkLabelWebPage_LinkClicked";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            INetworkDevice networkDevice = Device as INetworkDevice;
            // Clicks are ignored, and only traced, for non-network devices or when the web page is
            // disabled.
            if( networkDevice == null || !WebPageEnabled )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error , 2 , className + method );
                return;
            }

            startBrowserProcess();
        }

        private void buttonConnect_Click( object sender , EventArgs e )
        {
            string method = "::buttonConnect_Click";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

           // A subscriber takes over the button completely; the built-in logic below is skipped.
           if( ButtonConnectClick != null )
           {
               ButtonConnectClick( this , e );
               return;
           }

            if( Device == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error , 2 , className + method + ": Device == null" );
            }
            else if( !Device.NotConnected )
            {
                // The button text is changed before the device call, so it already offers Connect
                // while the close runs.
                SetControlText( ButtonConnect , StringResourceManager.Instance.Connect );
                Device.Close( "User initiated close." );
            }
            else
            {
                try
                {
                    // The button offers Disconnect before Connect is attempted.
                    SetControlText( ButtonConnect , StringResourceManager.Instance.Disconnect );
                    Device.Connect();
                }
                catch( Exception ex )
                {
                    // A failed connect is only logged; the button keeps the Disconnect text until
                    // HandleDevicePropertyChanged or OnDataGridViewStateChanged sets it again.
                    Debugging.TRACE_EVENT( TraceEventType.Warning , 4 , className + method + ": Failed to connect: " + ex.Message );
                }
            }
        }

        private void linkLabelWebPage_MouseEnter( object sender , EventArgs e )
        {
            string method = "::linkLabelWebPage_MouseEnter";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            INetworkDevice networkDevice = Device as INetworkDevice;
            // Same guard as the click handler; no tooltip appears when the link cannot be used.
            if( networkDevice == null || !WebPageEnabled )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error , 2 , className + method );
                return;
            }

            // The cursor position is converted to client coordinates because the tooltip is shown
            // relative to this control.
            Point location = this.PointToClient( Cursor.Position );
            toolTip1.Show( GetWebPageUriText() , this , location.X + toolTipOffsetX, location.Y + toolTipOffsetY );
        }

        private void linkLabelWebPage_MouseLeave( object sender , EventArgs e )
        {
            string method = "::linkLabelWebPage_MouseLeave";
            Debugging.TRACE_EVENT( TraceEventType.Verbose , 16 , className + method );

            // Hides the tooltip shown by the MouseEnter handler, which was shown on this control.
            toolTip1.Hide( this );
        }
        #endregion
    }
}
