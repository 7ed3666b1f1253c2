/*
 * Binds a tool strip to one communications device and enables the strip only while that device is
 * connected. Assigning Device moves the PropertyChanged subscription from the old device to the
 * new one, passes the device to every item that implements IDeviceUserControl, and then
 * re-evaluates the enabled state. Device property changes, control creation and the strip becoming
 * visible all go through device_PropertyChanged. That handler ignores the event while the strip is
 * disposing, disposed, hidden or not yet created, and marshals the call to the UI thread when
 * needed. Close and Dispose remove the device subscription; Close also clears Device on the items.
 */
namespace CommonControls.ToolStrips
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using CommonControls.Components;
	using CommonControls.Components.ToolStripControlHosts;
	using CommonControls.UserControls;
	using CommonLibrary;
	using CommonLibrary.Devices;

	[ToolStripItemDesignerAvailability( ToolStripItemDesignerAvailability.ToolStrip )]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DeviceToolStrip : ToolStripBase, IDeviceUserControl 
	{
		#region Data Members
		/// <summary>
		/// Prefix joined with each method's func string to build the trace messages.
		/// </summary>
		private const string className = "DeviceToolStrip";

		private const string DEFAULT_TEXT = "";

		/// <summary>
		/// One delegate instance, built in the constructor, is used for subscribing, for
		/// unsubscribing and as the target of BeginInvoke.
		/// </summary>
		private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;

		private ICommunicationsDevice device;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        private ToolStripLabel labelMain;
		#endregion

		#region Constructor
		/// <summary>
		///  Constructor.
		/// </summary>
		public DeviceToolStrip() 
		{
			string func = "::DeviceToolStrip";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace,
						className + func );
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler( device_PropertyChanged );
		}
		#endregion

		#region Base Class Overrides
		public override void Disable()
		{
			const string func = "::Disable";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );
			
			// Labels stay enabled so their captions remain readable. Binary-state picture boxes
			// are reset to false and then disabled. Other host items run their own Disable, and
			// every remaining item is simply disabled.
			foreach ( ToolStripItem toolStripItem in Items )
			{
				if ( toolStripItem is ToolStripLabel )
				{
					SetControlEnableState( toolStripItem, true );
				}
				else if ( toolStripItem is ToolStripControlHostPictureBoxBinaryState )
				{
					// This type is tested before ToolStripControlHostBase, so if it also derives
					// from that base it takes this branch instead of its own Disable.
					ToolStripControlHostPictureBoxBinaryState item = (ToolStripControlHostPictureBoxBinaryState) toolStripItem;
					item.State = false;
					SetControlEnableState( toolStripItem, false );
				}
				else if (toolStripItem is ToolStripControlHostBase)
				{
					((ToolStripControlHostBase)toolStripItem).Disable();
				}
				else
				{
					SetControlEnableState( toolStripItem, false );
				}				
			}
		}
		#endregion Base Class Overrides

		#region IDeviceToolStrip Implementation
		public virtual void Close()
		{
			const string func = "::Close";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			// Items are detached before the strip drops its own subscription. The device field
			// itself is left assigned.
			foreach( ToolStripItem toolStripItem in this.Items )
			{
				if ( toolStripItem is IDeviceUserControl )
				{
					( (IDeviceUserControl) toolStripItem ).Device = null;
				}
			}

			UnsubscribeDeviceEvents( Device );
		}

		protected virtual void HandleDeviceChanged()
		{
			const string func = "::HandleDeviceChanged";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			foreach ( ToolStripItem toolStripItem in this.Items )
			{
				if ( toolStripItem is IDeviceUserControl )
				{
					( (IDeviceUserControl) toolStripItem ).Device = Device;
				}
			}

			// The empty property name makes the enabled state be recomputed, whatever property
			// changed.
			HandleDevicePropertyChanged( string.Empty );
		}

		protected virtual void HandleDevicePropertyChanged( string propertyName )
		{
			const string func = "::HandleDevicePropertyChanged";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			// Only the Connected state enables the strip; a null device or any other connection
			// state disables it.
			if ( (Device != null) && (Device.ConnectionState == ConnectionStateType.Connected) )
			{
				Enable();
			}
			else
			{
				Disable();
			}

		}

		protected virtual void SubscribeDeviceEvents( ICommunicationsDevice value )
		{
			const string func = "::SubscribeDeviceEvents";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			if ( value != null )
			{
				value.PropertyChanged += eventHandlerDevicePropertyChanged;
			}
		}

		protected virtual void UnsubscribeDeviceEvents( ICommunicationsDevice value )
		{
			const string func = "::UnsubscribeDeviceEvents";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			if ( value != null )
			{
				value.PropertyChanged -= eventHandlerDevicePropertyChanged;
			}
		}
		#endregion

		#region Overrides
		protected override void OnCreateControl()
		{
			const string func = "::OnCreateControl";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			base.OnCreateControl(); 
			// Sets the initial enabled state at creation, going through the same checks as a real
			// device event.
			device_PropertyChanged( null, new PropertyChangedEventArgs( string.Empty ));
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			const string func = "::OnVisibleChanged";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			base.OnVisibleChanged( e );
			
			// Events are ignored while the strip is hidden, so its state may be stale; it is
			// refreshed each time the strip becomes visible.
			if ( Visible == true )
			{
				device_PropertyChanged( null, new PropertyChangedEventArgs( string.Empty ));
			}
		}

		private void dispose()
		{
			const string func = "::dispose";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			UnsubscribeDeviceEvents( Device );
		}
		#endregion

		#region Properties
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ICommunicationsDevice Device
		{
			get
			{
				return device;
			}
			set
			{
				// Assigning the same device again does nothing, so the handler is not subscribed
				// twice.
				if ( device != value )
				{
					setDevice( value );
				}
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool DeviceConnected
		{
			get
			{
				if (Device == null)
				{
					return false;
				}
				// Uses the same test as HandleDevicePropertyChanged, so this property matches the
				// strip's enabled state.
				if (Device.ConnectionState != ConnectionStateType.Connected)
				{
					return false;
				}
				return true;
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(DEFAULT_TEXT)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if ( base.Text != value )
				{
					setText( value );
				}
			}
		}
		#endregion

		#region Methods
		private void setDevice(ICommunicationsDevice value)
		{
			const string func = "::setDevice";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );
		
			// The order matters: unsubscribe the old device, store the new one, subscribe to it,
			// then update the items and the enabled state.
			UnsubscribeDeviceEvents( this.device );

			this.device = value;

			SubscribeDeviceEvents( this.device );

			HandleDeviceChanged();
		}

		private void setText(string value)
		{
			const string func = "::setText";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );

			base.Text = value;

			// labelMain is null until InitializeComponent creates it, so a Text set before then
			// only changes base.Text.
			if ( labelMain != null )
			{
				labelMain.Text = value;
			}
		}
		#endregion
		#region Event Handlers
		private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Dont even start something that we cant finish while disposing
			const string func = "::device_PropertyChanged";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) CommonControlsEventId.ProgramTrace, className + func );
			// If one of these checks throws, the exception is logged and the handler goes on to
			// the marshalling step instead of returning.
			try
			{
				if (Disposing)
				{
					return;
				}
				if (IsDisposed)
				{
					return;
				}
				if (!Visible)
				{
					return;
				}
				if (!Created)
				{
					return;
				}
			}
			catch ( Exception ex )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, (int) CommonControlsEventId.ProgramException, className + func + ": " + ex.Message );
			}

			// On a non-UI thread, the same handler is queued on the UI thread with the original
			// sender and args, and there it runs these checks again. If BeginInvoke fails, the
			// event is logged and dropped.
			if (this.InvokeRequired)
			{
				try
				{
					BeginInvoke(eventHandlerDevicePropertyChanged, new object [] { sender, e});
				}
				catch ( Exception ex )
				{
					string msg = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT( TraceEventType.Error, (int) CommonControlsEventId.ProgramException, className + func + msg );
				}
				return;
			}
			else
			{
				string propertyName = string.Empty;
				// A null e, passed only by direct callers, is treated like an empty property name.
				if ( e != null )
				{
					propertyName = e.PropertyName;
				}
				HandleDevicePropertyChanged( propertyName );
			}
		}
		#endregion
		#region Unsorted
		/// <summary>
		/// ResetText and ShouldSerializeText follow the Windows Forms designer convention for the
		/// Text property, with DEFAULT_TEXT as the default value.
		/// </summary>
		public override void ResetText()
		{
			Text = DEFAULT_TEXT;
		}

		public bool ShouldSerializeText()
		{
			return ( Text != DEFAULT_TEXT );
		}

		#endregion 

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );

			// The device unsubscribe runs after base.Dispose, whether disposing is true or false.
			dispose();
		}
		#endregion 

		#region Component Designer Generated Code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelMain = new System.Windows.Forms.ToolStripLabel();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Anchor = (( System.Windows.Forms.AnchorStyles.Left )); 
			this.labelMain.Name = "labelMain";
			this.labelMain.Text = StringResourceManager.Instance.Device;
			this.Items.Add( this.labelMain );
			// 
			// DeviceToolStrip
			// 
			Text =  StringResourceManager.Instance.Device;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
