using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CommonControls;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.Forms;
using CommonControls.ToolStrips;
using CommonLibrary;
using CommonLibrary.Devices;
using PanTiltControls.Components;
using PanTiltControls.Forms;
using PanTiltControls.Properties;
using PanTiltControls.UserControls;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

using Settings = PanTiltControls.Properties.Settings;

namespace PanTiltControls.ToolStrips
{
	/// <summary>
	/// Provides a Pan Tilt Tool Strip object.
	/// </summary>
	[ComVisible( false )]
	public class PanTiltToolStrip : DeviceToolStrip, IPanTiltUserControl
	{
		#region Private Members

		private const string className = nameof( PanTiltToolStrip );
		private const bool DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE = true;

		private PanTiltFormTour panTiltFormTour = null;

		private PanTiltFormTools panTiltFormTools = null;
		private PanTiltFormStatus panTiltFormStatus = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PanTiltToolStrip class.
		/// </summary>
		public PanTiltToolStrip()
		{
			const string fullMethodName = className + "::" + nameof( PanTiltToolStrip );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			InitializeComponent();
			// The strip starts fully disabled until a device is assigned and reports a connected
			// state.
			Disable();
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the device is reset.
		/// </summary>
		public event EventHandler DeviceReset;

		/// <summary>
		/// Occurs when a configure tool strip menu item is clicked.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public event EventHandler ToolStripItemConfigureClick;

		/// <summary>
		/// Occurs when a status tool strip menu item is clicked.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public event EventHandler ToolStripItemStatusClick;

		/// <summary>
		/// Occurs when a tools tool strip menu item is clicked.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public event EventHandler ToolStripItemToolsClick;

		/// <summary>
		/// Occurs when a stop tool strip item is clicked.
		/// </summary>
		public event EventHandler ToolStripItemStopClick;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the pan tilt object.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public IPanTiltDevice PanTilt
		{
			// The base device is exposed as a pan tilt device. Any other device type reads back as
			// null, and the null-checked paths treat that as disconnected.
			get { return Device as IPanTiltDevice; }
			set { Device = value; }
		}

		/// <summary>
		/// Indicates whether the tool strip or one of its child windows has focus.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Browsable( false )]
		public override bool Focused
		{
			get
			{
				try
				{
					// A non-short-circuit OR evaluates every operand. If any open child window is
					// visible, the strip counts as focused even when it does not hold keyboard
					// focus.
					return base.Focused
						   | panTiltMoveToCoordinatesToolStripControlHost.Focused
						   | ( panTiltFormTour != null && panTiltFormTour.Visible )
						   | ( panTiltFormTools != null && panTiltFormTools.Visible )
						   | ( panTiltFormStatus != null && panTiltFormStatus.Visible );
				}
				catch ( Exception )
				{
					// Focus queries must not throw, so any exception while reading the child
					// windows is reported as not focused.
					return false;
				}
			}
		}

		/// <summary>
		/// Indicates whether the User Control's Status ToolStripMenuItem is enabled.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		protected bool ToolStripItemStatusEnabled
		{
			get { return GetControlEnableState( toolStripButtonStatus ); }
			set { SetControlEnableState( toolStripButtonStatus, value ); }
		}

		/// <summary>
		/// Indicates if the Status tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the status tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemStatus { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		/// <summary>
		/// Indicates if the Tools tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the tools tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemTools { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		/// <summary>
		/// Indicates if the Tour tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the tour tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemTour { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		/// <summary>
		/// Indicates if the Negative Pan Soft Limit tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the negative pan soft limit tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemSetNegativePanSoftLimit { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		/// <summary>
		/// Indicates if the Positive Pan Soft Limit tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the positive pan soft limit tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemSetPositivePanSoftLimit { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		/// <summary>
		/// Indicates if the Negative Tilt Soft Limit tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the negative tilt soft limit tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemSetNegativeTiltSoftLimit { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		/// <summary>
		/// Indicates if the Positive Tilt Soft Limit tool strip item is visible.
		/// </summary>
		[Description( "Shows/hides the positive tilt soft limit tool strip item" )]
		[Category( "Values" )]
		[DefaultValue( true )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public bool ShowToolStripItemSetPositiveTiltSoftLimit { get; set; } = DEFAULT_TOOL_STRIP_MENU_ITEM_VISIBLE_STATE;

		#endregion

		#region Public Methods

		/// <summary>
		/// Closes the User Control.
		/// </summary>
		public override void Close()
		{
			const string fullMethodName = className + "::" + nameof( Close );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// Child windows are closed before the base close, so none of them outlives the strip
			// that owns it.
			dispose();
			base.Close();
		}

		/// <summary>
		/// Disables the ToolStrip and all children.
		/// </summary>
		public override void Disable()
		{
			const string fullMethodName = className + "::" + nameof( Disable );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			SetControlEnableState( toolStripButtonTour, false );
			SetControlEnableState( toolStripButtonHome, false );
			SetControlEnableState( toolStripButtonStow, false );
			panTiltMoveToCoordinatesToolStripControlHost.Disable();
			SetControlEnableState( toolStripButtonTools, false );
			SetControlEnableState( toolStripButtonReset, false );
			SetControlEnableState( toolStripButtonStop, false );
			SetControlEnableState( toolStripButtonSetNegativePanSoftLimit, false );
			SetControlEnableState( toolStripButtonSetNegativeTiltSoftLimit, false );
			SetControlEnableState( toolStripButtonSetPositivePanSoftLimit, false );
			SetControlEnableState( toolStripButtonSetPositiveTiltSoftLimit, false );
		}

		/// <summary>
		/// Enables the ToolStrip and all children.
		/// </summary>
		public override void Enable()
		{
			const string fullMethodName = className + "::" + nameof( Enable );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			if ( PanTilt != null && PanTilt.ConnectionState == ConnectionStateType.Connected )
			{
				SetControlEnableState( toolStripButtonSetNegativePanSoftLimit, true );
				SetControlEnableState( toolStripButtonSetNegativeTiltSoftLimit, true );
				SetControlEnableState( toolStripButtonSetPositivePanSoftLimit, true );
				SetControlEnableState( toolStripButtonSetPositiveTiltSoftLimit, true );
				SetControlEnableState( toolStripButtonTour, true );
				SetControlEnableState( toolStripButtonHome, true );
				SetControlEnableState( toolStripButtonStow, true );
				// The coordinate entry is enabled only when it has its own device assigned.
				// Otherwise it keeps its previous state.
				if ( panTiltMoveToCoordinatesToolStripControlHost != null && panTiltMoveToCoordinatesToolStripControlHost.PanTilt != null )
				{
					panTiltMoveToCoordinatesToolStripControlHost.Enable();
				}
				SetControlEnableState( toolStripButtonTools, true );
				// The reset button is enabled only when the device error status, read as a byte,
				// is 16 or more. A value of 15 keeps it disabled, and a value of 16 enables it.
				// This check is made only while the device is connected.
				if ( (Byte) PanTilt.ErrorStatus >= 16 )
				{
					SetControlEnableState( toolStripButtonReset, true );
				}
				else
				{
					SetControlEnableState( toolStripButtonReset, false );
				}
				// Stop is offered only while the device reports motion or a running tour, so it
				// turns off by itself once movement ends.
				if ( PanTilt.MoveStatus || PanTilt.TourIsRunning )
				{
					SetControlEnableState( toolStripButtonStop, true );
				}
				else
				{
					SetControlEnableState( toolStripButtonStop, false );
				}
			}
			else
			{
				/* Disable the pt control */
				SetControlEnableState( toolStripButtonSetNegativePanSoftLimit, false );
				SetControlEnableState( toolStripButtonSetNegativeTiltSoftLimit, false );
				SetControlEnableState( toolStripButtonSetPositivePanSoftLimit, false );
				SetControlEnableState( toolStripButtonSetPositiveTiltSoftLimit, false );
				SetControlEnableState( toolStripButtonTour, false );
				SetControlEnableState( toolStripButtonHome, false );
				SetControlEnableState( toolStripButtonStow, false );
				panTiltMoveToCoordinatesToolStripControlHost.Disable();
				SetControlEnableState( toolStripButtonTools, false );
				SetControlEnableState( toolStripButtonReset, false );
				SetControlEnableState( toolStripButtonStop, false );
			}
			// Enable always makes the tool strip visible, in both the connected and disconnected
			// branches.
			SetControlVisibleState( this, true );
		}

		/// <summary>
		/// Loads the User Control Settings.
		/// </summary>
		public override void LoadSettings()
		{
			const string fullMethodName = className + "::" + nameof( LoadSettings ) + ": ";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			try
			{
				var panTiltToolStripLocation = Settings.Default.SettingDefaultPanTiltToolStripLocation;
				// A stored location equal to the zero point is treated as never saved, and the
				// designer location is kept. A saved location of exactly the origin is therefore
				// ignored on load.
				if ( panTiltToolStripLocation != CommonControls.ToolStrips.ToolStripBase.PointZero )
				{
					// The stored value is cast to a Point. A failed cast is caught and logged, so
					// the strip loads at its default location.
					Location = (Point)panTiltToolStripLocation;
				}
			}
			catch ( Exception ex )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.LOG_ERROR, fullMethodName + ": Error loading settings: " + ex );
			}
		}

		/// <summary>
		/// Saves the PanTiltToolStrip Settings.
		/// </summary>
		public override void SaveSettings()
		{
			const string fullMethodName = className + "::" + nameof( SaveSettings ) + ": ";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			try
			{
				// The current location is persisted even if it is the zero point. That value is
				// then skipped on the next load.
				Settings.Default.SettingDefaultPanTiltToolStripLocation = Location;
				Settings.Default.Save();
			}
			catch ( Exception ex )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.LOG_ERROR, fullMethodName + ": Error saving settings: " + ex );
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Handles the device changed event.
		/// </summary>
		protected override void HandleDeviceChanged()
		{
			const string fullMethodName = className + "::" + nameof( HandleDeviceChanged );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// Open child windows are pointed at the new device before the base class handles the
			// change, so they never keep driving the old device.
			if ( panTiltFormTour != null )
			{
				panTiltFormTour.PanTilt = PanTilt;
			}
			if ( panTiltFormTools != null )
			{
				panTiltFormTools.PanTilt = PanTilt;
			}
			if ( panTiltFormStatus != null )
			{
				panTiltFormStatus.PanTilt = PanTilt;
			}
			base.HandleDeviceChanged();
		}

		/// <summary>
		/// Handles the device property changed event.
		/// </summary>
		/// <param name="propertyName">The name of the device property that changed.</param>
		protected override void HandleDevicePropertyChanged( string propertyName )
		{
			const string fullMethodName = className + "::" + nameof( HandleDevicePropertyChanged );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// Data statistics updates are ignored, so frequent traffic counters do not re-run
			// Enable or Disable on every change.
			if ( propertyName == nameof( PanTilt.DataStats ) )
			{
				return;
			}
			// Every other device property change recomputes the button states from the connection
			// state.
			if ( PanTilt == null || PanTilt.ConnectionState != ConnectionStateType.Connected )
			{
				Disable();
			}
			else
			{
				Enable();
			}
		}

		/// <summary>
		/// Override of base class method.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnVisibleChanged( EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( OnVisibleChanged );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// The base handler runs first. Item visibility is applied only when the strip becomes
			// visible, so changes to the Show properties take effect at the next show.
			base.OnVisibleChanged( e );
			if ( !Visible )
			{
				return;
			}
			/* Update the tool strip item visibility */
			if ( toolStripButtonStatus != null ) { toolStripButtonStatus.Visible = ShowToolStripItemStatus; }
			if ( toolStripButtonStatus != null ) { toolStripButtonSetNegativePanSoftLimit.Visible = ShowToolStripItemSetNegativePanSoftLimit; }
			if ( toolStripButtonStatus != null ) { toolStripButtonSetNegativeTiltSoftLimit.Visible = ShowToolStripItemSetNegativeTiltSoftLimit; }
			if ( toolStripButtonStatus != null ) { toolStripButtonSetPositivePanSoftLimit.Visible = ShowToolStripItemSetPositivePanSoftLimit; }
			if ( toolStripButtonStatus != null ) { toolStripButtonSetPositiveTiltSoftLimit.Visible = ShowToolStripItemSetPositiveTiltSoftLimit; }
			// The soft limit separator is hidden only when all four soft limit items are hidden.
			// It is never shown again here once hidden.
			if ( !ShowToolStripItemSetNegativePanSoftLimit
				 && !ShowToolStripItemSetNegativeTiltSoftLimit
				 && !ShowToolStripItemSetPositivePanSoftLimit
				 && !ShowToolStripItemSetPositiveTiltSoftLimit )
			{
				toolStripSeparator3.Visible = false;
			}
			if ( toolStripButtonTools != null ) { toolStripButtonTools.Visible = ShowToolStripItemTools; }
			if ( toolStripButtonTour != null ) { toolStripButtonTour.Visible = ShowToolStripItemTour; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Disposes of the object.
		/// </summary>
		private void dispose()
		{
			const string fullMethodName = className + "::" + nameof( dispose ) + ": ";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// Each child window is closed first and then disposed and cleared. Closing raises
			// FormClosed, and its handler may already dispose the window and set the field to
			// null. For that reason the field is checked again before Dispose.
			if ( panTiltFormTour != null )
			{
				panTiltFormTour.Close();
			}
			if ( panTiltFormTour != null )
			{
				panTiltFormTour.Dispose();
				panTiltFormTour = null;
			}
			if ( panTiltFormTools != null )
			{
				panTiltFormTools.Close();
			}
			if ( panTiltFormTools != null )
			{
				panTiltFormTools.Dispose();
				panTiltFormTools = null;
			}
			if ( panTiltFormStatus != null )
			{
				panTiltFormStatus.Close();
			}
			if ( panTiltFormStatus != null )
			{
				panTiltFormStatus.Dispose();
				panTiltFormStatus = null;
			}
		}

		#endregion

		#region Tool Strip Events

		/// <summary>
		/// Handles the stop tool strip item's click event.
		/// </summary>
		/// <param name="sender">An object representing the tool strip item.</param>
		/// <param name="e">An object representing the event arguments.</param>
		private void toolStripButtonStop_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonStop_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// An attached stop handler replaces all built-in stop behaviour. The connection check
			// and the choice between stopping a tour and stopping immediately are then skipped.
			if ( ToolStripItemStopClick != null )
			{
				ToolStripItemStopClick( this, null );
			}
			else if ( PanTilt == null || PanTilt.ConnectionState != ConnectionStateType.Connected )
			{
				// When nothing is connected, the click is only logged and no command is sent.
				Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.LOG_ERROR, fullMethodName + ": PanTilt == null || this.PanTiltController.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected" );
			}
			else if ( PanTilt.TourIsRunning && panTiltFormTour != null )
			{
				panTiltFormTour.StopTour();
			}
			else
			{
				PanTilt.ImmediateStop();
			}
		}

		/// <summary>
		/// Handles the Stow tool strip item's click event.
		/// </summary>
		/// <param name="sender">An object representing the tool strip item.</param>
		/// <param name="e">An object representing the event arguments.</param>
		private void toolStripButtonStow_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonStow_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// The stow command is sent without a null check. It relies on the button being enabled
			// only while a connected device is assigned.
			PanTilt.MoveToStow();
		}

		/// <summary>
		/// Handles the Home tool strip item's click event.
		/// </summary>
		/// <param name="sender">An object representing the tool strip item.</param>
		/// <param name="e">An object representing the event arguments.</param>
		private void toolStripButtonHome_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonHome_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// The home command is sent without a null check. It relies on the button being enabled
			// only while a connected device is assigned.
			PanTilt.MoveToHome();
		}

		/// <summary>
		/// Handles the reset tool strip item's click event. Brings up a confirmation message dialog box to confirm the reset.
		/// </summary>
		/// <param name="sender">An object representing the tool strip item.</param>
		/// <param name="e">An object representing the event arguments.</param>
		private void toolStripButtonReset_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonReset_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			if ( DeviceReset != null )
			{
				// When a handler is attached, it takes over the reset completely. No confirmation
				// is shown and no reset is sent from here. The handler receives the device as the
				// sender, not this tool strip.
				DeviceReset( PanTilt, null );
			}
			else
			{
				const string title = "Device Reset";
				var text = "Are you sure you want to reset the " + PanTilt.DeviceDescription + "?" + Environment.NewLine + "If you proceed you will not be able to communicate with the " + PanTilt.DeviceDescription + " until the reset is complete." + Environment.NewLine + "Do you wish to proceed?";
				const MessageBoxIcon icon = MessageBoxIcon.Exclamation;
				const MessageBoxButtons buttons = MessageBoxButtons.YesNo;
				var result = ShowMessageDialog( text, title, buttons, icon );
				// Any answer other than Yes, including closing the box, leaves the device
				// untouched.
				if ( result != DialogResult.Yes )
				{
					return;
				}
				// The reset command is sent before the wait cursor and the progress dialog appear.
				// The 100 ms sleep blocks the UI thread before the modal dialog starts its
				// countdown.
				PanTilt.Reset();
				Cursor = Cursors.WaitCursor;
				Thread.Sleep( 100 );
				// The progress dialog counts whole seconds, so the reset interval is divided by
				// 1000 and truncated. For example, an interval of 7500 becomes 7.5 and then 7. Any
				// interval under 1000 gives zero seconds.
				var dialogProgress = new DialogProgress( "Waiting for " + PanTilt.DeviceDescription + " to reset...", false, (Int32)( PanTilt.DeviceResetTimerInterval / 1000.0 ) );
				SetChildFormStartPosition( dialogProgress );
				dialogProgress.TimerProgressStart();
				// ShowDialog blocks until the progress dialog closes. The dialog is disposed and
				// the cursor restored only after that, so the wait cursor stays up for the whole
				// reset wait.
				dialogProgress.ShowDialog();
				dialogProgress.Dispose();
				dialogProgress = null;
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Handles the event fired when the Tools window is closed.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void panTiltFormTools_FormClosed( object sender, FormClosedEventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( panTiltFormTools_FormClosed );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// The window may already be disposed when this handler runs. The field is always
			// cleared so the next click creates a new window.
			if ( panTiltFormTools != null && !panTiltFormTools.IsDisposed )
			{
				panTiltFormTools.Dispose();
			}
			panTiltFormTools = null;
		}

		/// <summary>
		/// Handles the event fired when the Status window is closed.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void panTiltFormStatus_FormClosed( object sender, FormClosedEventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( panTiltFormStatus_FormClosed );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			if ( panTiltFormStatus != null && !panTiltFormStatus.IsDisposed )
			{
				panTiltFormStatus.Dispose();
			}
			panTiltFormStatus = null;
		}

		/// <summary>
		/// Handles the event fired when the Tour toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonTour_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonTour_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// At most one tour window exists at a time. A second click brings the existing window
			// forward instead of opening another.
			if ( panTiltFormTour == null )
			{
				panTiltFormTour = new PanTiltFormTour();
				panTiltFormTour.PanTilt = PanTilt;
				// The closed handler clears the field, which allows a new window to be created
				// after the user closes this one.
				panTiltFormTour.FormClosed += panTiltFormTour_FormClosed;
				SetChildFormStartPosition( panTiltFormTour );
				panTiltFormTour.Show();
			}
			else
			{
				panTiltFormTour.BringToFront();
			}
		}

		/// <summary>
		/// Handles the FormClosed event of the PanTiltFormTour object.
		/// </summary>
		/// <param name="sender">An object representing the PanTiltFormTour.</param>
		/// <param name="e">An object representing the event arguments.</param>
		private void panTiltFormTour_FormClosed( object sender, FormClosedEventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( panTiltFormTour_FormClosed );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			if ( panTiltFormTour != null && !panTiltFormTour.IsDisposed )
			{
				panTiltFormTour.Dispose();
			}
			panTiltFormTour = null;
		}

		/// <summary>
		/// Handles the event fired when the Set Positive Pan Soft Limit toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonSetPositivePanSoftLimit_Click( object sender, EventArgs e )
		{
			#region Set Positive Pan Soft Limit

			const string fullMethodName = className + "::" + nameof( toolStripButtonSetPositivePanSoftLimit_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// The positive pan limit is the clockwise one (the pan maximum), and the negative pan
			// limit is the counterclockwise one (the pan minimum).
			PanTilt.SavePresentPositionAsSoftLimit( AxisDirectionType.Clockwise );

			#endregion
		}

		/// <summary>
		/// Handles the event fired when the Set Negative Pan Soft Limit toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonSetNegativePanSoftLimit_Click( object sender, EventArgs e )
		{
			#region Set Negative Pan Soft Limit

			const string fullMethodName = className + "::" + nameof( toolStripButtonSetNegativePanSoftLimit_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			PanTilt.SavePresentPositionAsSoftLimit( AxisDirectionType.Counterclockwise );

			#endregion
		}

		/// <summary>
		/// Handles the event fired when the Set Positive Tilt Soft Limit toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonSetPositiveTiltSoftLimit_Click( object sender, EventArgs e )
		{
			#region Set Positive Tilt Soft Limit

			const string fullMethodName = className + "::" + nameof( toolStripButtonSetPositiveTiltSoftLimit_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// The positive tilt limit maps to Up, and the negative tilt limit maps to Down. Each
			// button captures the present position as that soft limit.
			PanTilt.SavePresentPositionAsSoftLimit( AxisDirectionType.Up );

			#endregion
		}

		/// <summary>
		/// Handles the event fired when the Set Negative Tilt Soft Limit toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonSetNegativeTiltSoftLimit_Click( object sender, EventArgs e )
		{
			#region Set Negative Tilt Soft Limit

			const string fullMethodName = className + "::" + nameof( toolStripButtonSetNegativeTiltSoftLimit_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			PanTilt.SavePresentPositionAsSoftLimit( AxisDirectionType.Down );

			#endregion
		}

		/// <summary>
		/// Handles the event fired when the Tools toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonTools_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonTools_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// An attached tools handler replaces the built-in tools window entirely.
			if ( ToolStripItemToolsClick != null )
			{
				ToolStripItemToolsClick( this, e );
				return;
			}
			if ( panTiltFormTools == null )
			{
				panTiltFormTools = new PanTiltFormTools();
				panTiltFormTools.PanTilt = PanTilt;
				panTiltFormTools.FormClosed += panTiltFormTools_FormClosed;
				SetChildFormStartPosition( panTiltFormTools );
				panTiltFormTools.Show();
			}
			else
			{
				panTiltFormTools.BringToFront();
			}
		}

		/// <summary>
		/// Handles the event fired when the Status toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonStatus_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonStatus_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// An attached status handler replaces the built-in status window entirely.
			if ( ToolStripItemStatusClick != null )
			{
				ToolStripItemStatusClick( this, e );
				return;
			}
			if ( panTiltFormStatus == null )
			{
				panTiltFormStatus = new PanTiltFormStatus();
				panTiltFormStatus.PanTilt = PanTilt;
				panTiltFormStatus.FormClosed += panTiltFormStatus_FormClosed;
				SetChildFormStartPosition( panTiltFormStatus );
				panTiltFormStatus.Show();
			}
			else
			{
				panTiltFormStatus.BringToFront();
			}
		}

		/// <summary>
		/// Handles the event fired when the Configure toolstrip button is clicked.  
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Contains event data.</param>
		private void toolStripButtonConfigure_Click( object sender, EventArgs e )
		{
			const string fullMethodName = className + "::" + nameof( toolStripButtonConfigure_Click );
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );
			// Configure has no built-in behaviour, so without a handler the click does nothing.
			if ( ToolStripItemConfigureClick != null )
			{
				ToolStripItemConfigureClick( this, e );
			}
		}

		#endregion

		#region Menu Item Visibility Property Methods

		/// <summary>
		/// Resets the menu item's visibility.
		/// </summary>
		public void ResetToolStripItemStatusVisible()
		{
			// This restores the designer default of true.
			ShowToolStripItemStatus = true;
		}

		/// <summary>
		/// Determines whether the menu item's visibility should be serialized.
		/// </summary>
		/// <returns>True if the value is different from the default; otherwise returns false.</returns>
		public bool ShouldSerializeToolStripItemStatusVisible()
		{
			// The status visibility is written out only when it differs from its default of true.
			return !ShowToolStripItemStatus;
		}

		#endregion

		#region Component Designer generated code

		private IContainer components = null;

		private ToolStripSeparator toolStripSeparator1;
		private PanTiltMoveToCoordinatesToolStripControlHost panTiltMoveToCoordinatesToolStripControlHost;
		private ToolStripSeparator toolStripSeparator2;
		private TschPictureBoxButton toolStripButtonStatus;
		private TschPictureBoxButton toolStripButtonHome;
		private TschPictureBoxButton toolStripButtonStow;
		private TschPictureBoxButton toolStripButtonTour;
		private TschPictureBoxButton toolStripButtonReset;
		private TschPictureBoxButton toolStripButtonTools;
		private TschPictureBoxButton toolStripButtonStop;
		private ToolStripSeparator toolStripSeparator3;
		private TschPictureBoxButton toolStripButtonSetPositivePanSoftLimit;
		private TschPictureBoxButton toolStripButtonSetNegativePanSoftLimit;
		private TschPictureBoxButton toolStripButtonSetPositiveTiltSoftLimit;
		private TschPictureBoxButton toolStripButtonSetNegativeTiltSoftLimit;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
			// The child windows are torn down after the base dispose as well, which covers paths
			// that dispose the strip without calling Close.
			dispose();
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			toolStripButtonStatus = new TschPictureBoxButton();
			toolStripButtonStop = new TschPictureBoxButton();
			toolStripSeparator1 = new ToolStripSeparator();
			panTiltMoveToCoordinatesToolStripControlHost = new PanTiltMoveToCoordinatesToolStripControlHost();
			toolStripSeparator2 = new ToolStripSeparator();
			toolStripButtonHome = new TschPictureBoxButton();
			toolStripButtonStow = new TschPictureBoxButton();
			toolStripButtonTour = new TschPictureBoxButton();
			toolStripButtonReset = new TschPictureBoxButton();
			toolStripButtonTools = new TschPictureBoxButton();
			toolStripSeparator3 = new ToolStripSeparator();
			toolStripButtonSetPositivePanSoftLimit = new TschPictureBoxButton();
			toolStripButtonSetNegativePanSoftLimit = new TschPictureBoxButton();
			toolStripButtonSetPositiveTiltSoftLimit = new TschPictureBoxButton();
			toolStripButtonSetNegativeTiltSoftLimit = new TschPictureBoxButton();
			SuspendLayout();
			//
			// toolStripButtonStatus
			//
			toolStripButtonStatus.AutoSize = false;
			toolStripButtonStatus.BackColor = Color.Transparent;
			toolStripButtonStatus.BorderStyle = BorderStyle.None;
			toolStripButtonStatus.FlowDirection = FlowDirection.LeftToRight;
			toolStripButtonStatus.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
			toolStripButtonStatus.Margin = new Padding( 2, 2, 0, 2 );
			toolStripButtonStatus.Name = "toolStripButtonStatus";
			toolStripButtonStatus.Size = new Size( 24, 24 );
			toolStripButtonStatus.SizeMode = PictureBoxSizeMode.StretchImage;
			toolStripButtonStatus.Text = "Status";
			toolStripButtonStatus.ToolStripSize = ToolStripSizeType.small;
			toolStripButtonStatus.ToolTipText = "Status";
			toolStripButtonStatus.Click += toolStripButtonStatus_Click;
			//
			// toolStripButtonStop
			//
			toolStripButtonStop.Image = Resources.stop;
			toolStripButtonStop.Name = "toolStripButtonStop";
			toolStripButtonStop.Text = StringResourceManager.Instance.Stop;
			toolStripButtonStop.ToolTipText = StringResourceManager.Instance.ImmediateStop;
			toolStripButtonStop.Click += toolStripButtonStop_Click;
			//
			// toolStripSeparator1
			//
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new Size( 6, 32 );
			//
			// panTiltMoveToCoordinatesToolStripControlHost
			//
			panTiltMoveToCoordinatesToolStripControlHost.AutoSize = true;
			panTiltMoveToCoordinatesToolStripControlHost.Enabled = true;
			//
			// toolStripSeparator2
			//
			toolStripSeparator2.Name = "toolStripSeparator2";
			toolStripSeparator2.Size = new Size( 6, 32 );
			//
			// toolStripButtonHome
			//
			toolStripButtonHome.Enabled = false;
			toolStripButtonHome.Image = Resources.zero_pan_tilt;
			toolStripButtonHome.Name = "toolStripButtonHome";
			toolStripButtonHome.Text = StringResourceManager.Instance.Home;
			toolStripButtonHome.Click += toolStripButtonHome_Click;
			//
			// toolStripButtonStow
			//
			toolStripButtonStow.Enabled = false;
			toolStripButtonStow.Image = Resources.stow;
			toolStripButtonStow.Name = "toolStripButtonStow";
			toolStripButtonStow.Text = StringResourceManager.Instance.STOW;
			toolStripButtonStow.Click += toolStripButtonStow_Click;
			//
			// toolStripButtonTour
			//
			toolStripButtonTour.AutoSize = false;
			toolStripButtonTour.BackColor = Color.Transparent;
			toolStripButtonTour.BorderStyle = BorderStyle.None;
			toolStripButtonTour.FlowDirection = FlowDirection.LeftToRight;
			toolStripButtonTour.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
			toolStripButtonTour.Margin = new Padding( 2, 2, 0, 2 );
			toolStripButtonTour.Name = "toolStripButtonTour";
			toolStripButtonTour.Size = new Size( 24, 24 );
			toolStripButtonTour.SizeMode = PictureBoxSizeMode.StretchImage;
			toolStripButtonTour.Text = "Tour";
			toolStripButtonTour.ToolStripSize = ToolStripSizeType.small;
			toolStripButtonTour.ToolTipText = "Tour";
			toolStripButtonTour.Click += toolStripButtonTour_Click;
			//
			// toolStripButtonReset
			//
			toolStripButtonReset.Enabled = false;
			toolStripButtonReset.Image = CommonControls.Properties.Resources.RESET_large;
			toolStripButtonReset.Name = "toolStripButtonReset";
			toolStripButtonReset.Click += toolStripButtonReset_Click;
			//
			// toolStripButtonTools
			//
			toolStripButtonTools.Enabled = false;
			toolStripButtonTools.Image = CommonControls.Properties.Resources.cogs;
			toolStripButtonTools.Name = "toolStripButtonTools";
			toolStripButtonTools.Text = StringResourceManager.Instance.Tools;
			toolStripButtonTools.Click += toolStripButtonTools_Click;
			//
			// toolStripSeparator3
			//
			toolStripSeparator3.Margin = new Padding( 2, 2, 0, 2 );
			toolStripSeparator3.Name = "toolStripSeparator3";
			toolStripSeparator3.Size = new Size( 6, 32 );
			//
			// toolStripButtonSetPositivePanSoftLimit
			//
			toolStripButtonSetPositivePanSoftLimit.AutoSize = false;
			toolStripButtonSetPositivePanSoftLimit.BackColor = Color.Transparent;
			toolStripButtonSetPositivePanSoftLimit.BorderStyle = BorderStyle.None;
			toolStripButtonSetPositivePanSoftLimit.Enabled = false;
			toolStripButtonSetPositivePanSoftLimit.FlowDirection = FlowDirection.LeftToRight;
			toolStripButtonSetPositivePanSoftLimit.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
			toolStripButtonSetPositivePanSoftLimit.Margin = new Padding( 2, 2, 0, 2 );
			toolStripButtonSetPositivePanSoftLimit.Name = "toolStripButtonSetPositivePanSoftLimit";
			toolStripButtonSetPositivePanSoftLimit.Size = new Size( 24, 24 );
			toolStripButtonSetPositivePanSoftLimit.SizeMode = PictureBoxSizeMode.StretchImage;
			toolStripButtonSetPositivePanSoftLimit.Text = "Set Positive Pan Soft Limit";
			toolStripButtonSetPositivePanSoftLimit.ToolStripSize = ToolStripSizeType.small;
			toolStripButtonSetPositivePanSoftLimit.ToolTipText = "Set Positive Pan Soft Limit";
			toolStripButtonSetPositivePanSoftLimit.Click += toolStripButtonSetPositivePanSoftLimit_Click;
			//
			// toolStripButtonSetNegativePanSoftLimit
			//
			toolStripButtonSetNegativePanSoftLimit.AutoSize = false;
			toolStripButtonSetNegativePanSoftLimit.BackColor = Color.Transparent;
			toolStripButtonSetNegativePanSoftLimit.BorderStyle = BorderStyle.None;
			toolStripButtonSetNegativePanSoftLimit.Enabled = false;
			toolStripButtonSetNegativePanSoftLimit.FlowDirection = FlowDirection.LeftToRight;
			toolStripButtonSetNegativePanSoftLimit.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
			toolStripButtonSetNegativePanSoftLimit.Margin = new Padding( 2, 2, 0, 2 );
			toolStripButtonSetNegativePanSoftLimit.Name = "toolStripButtonSetNegativePanSoftLimit";
			toolStripButtonSetNegativePanSoftLimit.Size = new Size( 24, 24 );
			toolStripButtonSetNegativePanSoftLimit.SizeMode = PictureBoxSizeMode.StretchImage;
			toolStripButtonSetNegativePanSoftLimit.Text = "Set Negative Pan Soft Limit";
			toolStripButtonSetNegativePanSoftLimit.ToolStripSize = ToolStripSizeType.small;
			toolStripButtonSetNegativePanSoftLimit.ToolTipText = "Set Negative Pan Soft Limit";
			toolStripButtonSetNegativePanSoftLimit.Click += toolStripButtonSetNegativePanSoftLimit_Click;
			//
			// toolStripButtonSetPositiveTiltSoftLimit
			//
			toolStripButtonSetPositiveTiltSoftLimit.AutoSize = false;
			toolStripButtonSetPositiveTiltSoftLimit.BackColor = Color.Transparent;
			toolStripButtonSetPositiveTiltSoftLimit.BorderStyle = BorderStyle.None;
			toolStripButtonSetPositiveTiltSoftLimit.Enabled = false;
			toolStripButtonSetPositiveTiltSoftLimit.FlowDirection = FlowDirection.LeftToRight;
			toolStripButtonSetPositiveTiltSoftLimit.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
			toolStripButtonSetPositiveTiltSoftLimit.Margin = new Padding( 2, 2, 0, 2 );
			toolStripButtonSetPositiveTiltSoftLimit.Name = "toolStripButtonSetPositiveTiltSoftLimit";
			toolStripButtonSetPositiveTiltSoftLimit.Size = new Size( 24, 24 );
			toolStripButtonSetPositiveTiltSoftLimit.SizeMode = PictureBoxSizeMode.StretchImage;
			toolStripButtonSetPositiveTiltSoftLimit.Text = "Set Positive Tilt Soft Limit";
			toolStripButtonSetPositiveTiltSoftLimit.ToolStripSize = ToolStripSizeType.small;
			toolStripButtonSetPositiveTiltSoftLimit.ToolTipText = "Set Positive Tilt Soft Limit";
			toolStripButtonSetPositiveTiltSoftLimit.Click += toolStripButtonSetPositiveTiltSoftLimit_Click;
			//
			// toolStripButtonSetNegativeTiltSoftLimit
			//
			toolStripButtonSetNegativeTiltSoftLimit.AutoSize = false;
			toolStripButtonSetNegativeTiltSoftLimit.BackColor = Color.Transparent;
			toolStripButtonSetNegativeTiltSoftLimit.BorderStyle = BorderStyle.None;
			toolStripButtonSetNegativeTiltSoftLimit.Enabled = false;
			toolStripButtonSetNegativeTiltSoftLimit.FlowDirection = FlowDirection.LeftToRight;
			toolStripButtonSetNegativeTiltSoftLimit.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
			toolStripButtonSetNegativeTiltSoftLimit.Margin = new Padding( 2, 2, 0, 2 );
			toolStripButtonSetNegativeTiltSoftLimit.Name = "toolStripButtonSetNegativeTiltSoftLimit";
			toolStripButtonSetNegativeTiltSoftLimit.Size = new Size( 24, 24 );
			toolStripButtonSetNegativeTiltSoftLimit.SizeMode = PictureBoxSizeMode.StretchImage;
			toolStripButtonSetNegativeTiltSoftLimit.Text = "Set Negative Tilt Soft Limit";
			toolStripButtonSetNegativeTiltSoftLimit.ToolStripSize = ToolStripSizeType.small;
			toolStripButtonSetNegativeTiltSoftLimit.ToolTipText = "Set Negative Tilt Soft Limit";
			toolStripButtonSetNegativeTiltSoftLimit.Click += toolStripButtonSetNegativeTiltSoftLimit_Click;
			//
			// PanTiltToolStrip
			//
			Items.AddRange( new ToolStripItem[]
			{
				toolStripButtonStatus,
				toolStripButtonStop,
				toolStripButtonHome,
				toolStripButtonStow,
				toolStripButtonTour,
				toolStripSeparator1,
				panTiltMoveToCoordinatesToolStripControlHost,
				toolStripSeparator2,
				toolStripButtonTools,
				toolStripButtonReset,
				toolStripSeparator3,
				toolStripButtonSetPositivePanSoftLimit,
				toolStripButtonSetPositiveTiltSoftLimit,
				toolStripButtonSetNegativeTiltSoftLimit,
				toolStripButtonSetNegativePanSoftLimit
			} );
			Text = StringResourceManager.Instance.PanTilt;
			ResumeLayout( false );
		}

		#endregion
	}
}
