/*
 * A Windows Forms message console that follows one communications device, logs each device change
 * and echoes messages the device sends and receives, with a text box and button for sending typed
 * commands. Assigning Device runs setDevice, which detaches from the old device, stores the new
 * one, subscribes to it and then calls HandleDeviceChanged. That method passes the device on to
 * nested device controls, writes a change line and sets the enabled state from the connection.
 * Device events can arrive on any thread, so each event sink re-posts itself to the UI thread with
 * BeginInvoke before calling the protected Handle methods. The Enable checkbox turns only the
 * message subscriptions on and off; the property-change subscription stays attached while a device
 * is set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;

namespace CommonControls.UserControls
{
  /// <summary>
  /// Adds a send box, a send button and an Enable checkbox to the base console's bottom panel, and
  /// keeps the console tied to whichever device is assigned.
  /// </summary>
  [ComVisible(false)]
  public class ControlDeviceUserControlMessageConsole : UserControlMessageConsole, IDeviceUserControl
  {
    #region constants

    /// <summary>
    /// Used as the prefix of every trace message and as the control's Name.
    /// </summary>
    private const String className = "ControlDeviceUserControlMessageConsole";

    private const Boolean DEFAULT_SHOW_TIMESTAMP = true;

    #endregion //constants

    #region event handlers

    /// <summary>
    /// Built once in initializeProperties. The same delegate instances are used to subscribe, to
    /// unsubscribe and as BeginInvoke targets, so they must exist before any device is assigned.
    /// </summary>
    protected EventHandler<DeviceMessageEventArgs> EventHandlerControlDeviceMessageReceived = null;
    protected EventHandler<DeviceMessageEventArgs> EventHandlerControlDeviceMessageSent = null;

    private PropertyChangedEventHandler eventHandlerDevicePropertyChanged = null;

    #endregion // event handlers

    #region fields

    /// <summary>
    /// Changed only through setDevice, so the subscriptions always match the stored device.
    /// </summary>
    private ICommunicationsDevice device = null;

    #endregion // fields

    #region properties

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public ICommunicationsDevice Device
    {
      get { return device; }
      set
      {
        // Assigning the device that is already stored does nothing, so it is never subscribed
        // twice. Assigning null when the device is already null still disables the send controls.
        if(device != value)
        {
          setDevice(value);
        }
        else if(device == null)
        {
          Disable();
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public IControlDevice ControlDevice
    {
      // Returns null when the device does not implement IControlDevice. Such a device is then
      // treated as absent by HandleDevicePropertyChanged and SendCustomCommand.
      get { return Device as IControlDevice; }
      // Goes through Device, so event subscriptions follow the change.
      set { Device = value; }
    }

    /// <summary>
    /// When true, each logged message also gets the ToString text of its message, command or
    /// response after a " : " separator. initializeProperties sets it to false.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public Boolean DetailsEnabled { set; get; }

    #endregion // properties

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public ControlDeviceUserControlMessageConsole()
      : base()
    {
      String CLASS_METHOD = "::ControlDeviceUserControlMessageConsole";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Must run before initializeProperties, which uses CheckBoxEnable.
      InitializeComponent();

      // initialize other things
      initializeProperties();
    }

    #region public methods

    public override void Disable()
    {
      String CLASS_METHOD = "::Disable";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      base.Disable();

      // Besides the base console controls, the command box and Send button are locked.
      SetControlEnableState(TextBoxSendCommand, false);
      SetControlEnableState(ButtonSend, false);
    }

    public override void Enable()
    {
      String CLASS_METHOD = "::Enable";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      base.Enable();

      SetControlEnableState(TextBoxSendCommand, true);

      // Send is enabled only if there is text to send, the same rule that
      // textBoxSendCommand_TextChanged applies.
      if(String.IsNullOrEmpty(this.TextBoxSendCommand.Text))
      {
        SetControlEnableState(ButtonSend, false);
      }
      else
      {
        SetControlEnableState(ButtonSend, true);
      }
    }

    #endregion // public methods

    #region supporting methods

    protected virtual void HandleDeviceChanged()
    {
      String CLASS_METHOD = "::HandleDeviceChanged";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Only direct children are passed here; initializeControlData recurses into containers.
      foreach(Control control in Controls)
      {
        initializeControlData(control);
      }

      // write to console screen
      String s = "null";

      // A device that is not an IControlDevice is logged as "null". The line reads, for example,
      // "!!! Device Change: <DeviceName>: <endpoint>" for a network device, or "<DeviceName>:
      // <PortName>" for a serial device.
      if(this.ControlDevice != null)
      {
        s = ControlDevice.DeviceName;

        // network device
        if(this.ControlDevice is INetworkDevice)
        {
          // A network device with no remote endpoint yet is logged with ": null" instead of
          // failing.
          NetworkDeviceEndPoint ep = (this.ControlDevice as INetworkDevice).RemoteEndPoint;

          if(ep != null)
          {
            s = s + ": " + ep.ToString();
          }
          else
          {
            s = s + ": null";
          }
        }
        // serial device
        else if(this.ControlDevice is ISerialDevice)
        {
          s = s + ": " + (this.ControlDevice as ISerialDevice).PortName;
        }
      }

      this.AppendText("!!! Device Change: " + s);

      // Runs after the log line, so the send controls match the new device's connection state.
      HandleDevicePropertyChanged();
    }

    protected virtual void HandleDevicePropertyChanged()
    {
      String CLASS_METHOD = "::HandleDevicePropertyChanged";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Disabled when there is no control device or it reports NotConnected; otherwise enabled.
      if(ControlDevice == null || ControlDevice.NotConnected)
      {
        Disable();
      }
      else
        Enable();
    }

    protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
    {
      String CLASS_METHOD = "::SubscribeDeviceEvents";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // PropertyChanged is attached whenever the device is non-null, whatever the checkbox says.
      if(value != null)
      {
        value.PropertyChanged += eventHandlerDevicePropertyChanged;
      }

      // Message events are attached only while logging is switched on with the Enable checkbox.
      if(CheckBoxEnable.Checked)
      {
        SubscribeControlDeviceEvents(value);
      }
    }

    protected virtual void SubscribeControlDeviceEvents(ICommunicationsDevice value)
    {
      String CLASS_METHOD = "::SubscribeControlDeviceEvents";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Devices that are not IControlDevice are skipped without notice.
      IControlDevice cDevice = value as IControlDevice;

      if(cDevice != null)
      {
        cDevice.MessageReceived += EventHandlerControlDeviceMessageReceived;
        cDevice.MessageSent += EventHandlerControlDeviceMessageSent;
      }
    }

    protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
    {
      String CLASS_METHOD = "::UnsubscribeDeviceEvents";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      if(value != null)
      {
        value.PropertyChanged -= eventHandlerDevicePropertyChanged;
      }

      // Message events are removed whatever the checkbox state, so a device that was subscribed
      // while the box was checked is fully detached.
      UnsubscribeControlDeviceEvents(value);
    }

    protected virtual void UnsubscribeControlDeviceEvents(ICommunicationsDevice value)
    {
      String CLASS_METHOD = "::UnsubscribeControlDeviceEvents";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      IControlDevice cDevice = value as IControlDevice;

      if(cDevice != null)
      {
        cDevice.MessageReceived -= EventHandlerControlDeviceMessageReceived;
        cDevice.MessageSent -= EventHandlerControlDeviceMessageSent;
      }
    }

    protected virtual void SendCustomCommand(String text)
    {
      String CLASS_METHOD = "::SendCustomCommand";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Without a control device the text is not sent; a warning with event id 4 is traced
      // instead.
      if(ControlDevice == null)
      {
        Debugging.TRACE_EVENT(
          TraceEventType.Warning, 4,
          className + CLASS_METHOD + ": ControlDevice == null");

        return;
      }

      ControlDevice.SendCustomCommand(text);
    }

    /// <summary>
    /// Builds one incoming line, prefixed "&lt;&lt;". For an IDeviceCommand the command's Response
    /// is shown. For other messages the text comes from the message's Message, or from its ToString
    /// when Message is null.
    /// </summary>
    protected virtual void HandleControlMessageReceived(Object sender, DeviceMessageEventArgs args)
    {
      String CLASS_METHOD = "::HandleControlMessageReceived";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // args null
      if(args == null)
      {
        AppendText("<< args == null");
      }
      // args not null
      else
      {
        String s = String.Empty;
        IDeviceCommand command = args.Message as IDeviceCommand;

        // args.Message not IDeviceCommand
        if(command == null)
        {
          // args.Message null
          if(args.Message == null)
          {
            s = "null message";
          }
          // args.Message.Message null
          else if(args.Message.Message == null)
          {
            // Falls back to the message object's own text when it carries no Message string.
            s = args.Message.ToString();

            if(DetailsEnabled)
              s += " : " + args.Message.ToString();
          }
          // args.Message.Message not null
          else
          {
            s = args.Message.Message;

            if(DetailsEnabled)
              s += " : " + args.Message.Message.ToString();
          }
        }
        // args.Message is IDeviceCommand
        else
        {
          // command.Response null
          if(command.Response == null)
          {
            // A command with no response is logged as "null response" rather than skipped.
            s = "null response";
          }
          // command.Response not null
          else
          {
            s = command.Response.Message;

            if(DetailsEnabled)
              s += " : " + command.Response.ToString();
          }
        }

        AppendText("<< " + s);
      }
    }

    /// <summary>
    /// Builds one outgoing line, prefixed "&gt;&gt;". Only IDeviceCommand payloads show their text;
    /// any other payload, null or not, is logged as "null command".
    /// </summary>
    protected virtual void HandleControlMessageSent(Object sender, DeviceMessageEventArgs args)
    {
      String CLASS_METHOD = "::HandleControlMessageSent";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // args null
      if(args == null)
      {
        AppendText(">> args == null");
      }
      // args not null
      else
      {
        String s = String.Empty;
        IDeviceCommand command = args.Message as IDeviceCommand;

        // args.Message not IDeviceCommand
        if(command == null)
        {
          s = "null command";
        }
        // args.Message is IDeviceCommand
        else
        {
          s = command.Message;

          if(DetailsEnabled)
            s += " : " + command.ToString();
        }

        AppendText(">> " + s);
      }
    }

    #endregion // supporting methods

    #region overrides

    protected override void OnVisibleChanged(EventArgs e)
    {
      String CLASS_METHOD = "::OnVisibleChanged";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      base.OnVisibleChanged(e);

      // device_PropertyChanged skips hidden controls, so when the control becomes visible the
      // enabled state is refreshed through the same sink. It passes a null sender and an empty
      // property name.
      if(this.Visible)
        this.device_PropertyChanged(null, new PropertyChangedEventArgs(String.Empty));
    }

    #endregion //overrides

    #region event sinks

    #region utility methods

    private void initializeProperties()
    {
      String CLASS_METHOD = "::initializeProperties";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Paused and ShowTimeStamp are properties of the base console.
      DetailsEnabled = false;
      this.Paused = false;
      this.ShowTimeStamp = true;

      eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(this.device_PropertyChanged);

      EventHandlerControlDeviceMessageReceived = new EventHandler<DeviceMessageEventArgs>(this.controlDevice_MessageReceived);
      EventHandlerControlDeviceMessageSent = new EventHandler<DeviceMessageEventArgs>(this.controlDevice_MessageSent);
      // Set before the CheckedChanged handler is attached. A CheckBox starts unchecked, so this
      // change calls no handler and subscribes nothing.
      CheckBoxEnable.Checked = true;
      this.CheckBoxEnable.CheckedChanged += new System.EventHandler(this.checkBoxEnable_CheckedChanged);
    }

    /// <summary>
    /// Detaches from the current device so its events no longer reach this control after disposal.
    /// </summary>
    private void dispose()
    {
      String CLASS_METHOD = "::dispose";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      UnsubscribeDeviceEvents(this.Device);
    }

    private void initializeControlData(Control control)
    {
      String CLASS_METHOD = "::initializeControlData";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Descent stops at the first IDeviceUserControl on each branch; that control's own children
      // are left to it.
      if(control is IDeviceUserControl)
      {
        (control as IDeviceUserControl).Device = this.Device;
      }
      else
      {
        foreach(Control subControl in control.Controls)
        {
          initializeControlData(subControl);
        }
      }
    }

    private void setDevice(ICommunicationsDevice value)
    {
      String CLASS_METHOD = "::setDevice";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // The old device must be detached before the field is overwritten, because the field is the
      // only reference to it.
      UnsubscribeDeviceEvents(device);

      device = value;

      SubscribeDeviceEvents(device);

      // Runs after subscribing, so a change that arrives during the refresh is still delivered.
      HandleDeviceChanged();
    }

    #endregion // utility methods

    #region control event sinks

    /// <summary>
    /// Handler for the device's PropertyChanged, which may be raised on a non-UI thread.
    /// </summary>
    private void device_PropertyChanged(Object sender, PropertyChangedEventArgs e)
    {
      String CLASS_METHOD = "::device_PropertyChanged";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      try
      {
        // No UI work is done while the control is disposing, disposed, hidden or has no handle
        // yet. An exception from these checks is traced, and execution then falls through to the
        // marshalling below.
        if(this.Disposing)
        {
          return;
        }

        if(this.IsDisposed)
        {
          return;
        }

        if(!this.Visible)
        {
          return;
        }

        if(!this.Created)
        {
          return;
        }
      }
      catch(Exception ex)
      {
        Debugging.TRACE_EVENT(
          TraceEventType.Error, Debugging.EVENT_ERROR,
          className + CLASS_METHOD + ": " + ex.Message);
      }

      // Off the UI thread, the call is queued back into this same method through the stored
      // delegate. There InvokeRequired is false and HandleDevicePropertyChanged runs. BeginInvoke
      // does not wait, so the device thread is not blocked.
      if(this.InvokeRequired)
      {
        try
        {
          this.BeginInvoke(eventHandlerDevicePropertyChanged, new Object[] { sender, e });
        }
        catch(Exception ex)
        {
          String text = ": BeginInvoke Exception: " + ex.ToString();

          Debugging.TRACE_EVENT(
            TraceEventType.Error, Debugging.EVENT_ERROR,
            className + CLASS_METHOD + text);
        }
      }
      else
        HandleDevicePropertyChanged();
    }

    private void controlDevice_MessageReceived(Object sender, DeviceMessageEventArgs args)
    {
      String CLASS_METHOD = "::controlDevice_MessageReceived";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Same marshalling as device_PropertyChanged, but without the disposed or visible checks.
      if(this.InvokeRequired)
      {
        try
        {
          this.BeginInvoke(EventHandlerControlDeviceMessageReceived, new Object[] { sender, args });
        }
        catch(Exception ex)
        {
          String text = ": BeginInvoke Exception: " + ex.ToString();

          Debugging.TRACE_EVENT(
            TraceEventType.Error, Debugging.EVENT_ERROR,
            className + CLASS_METHOD + text);
        }
      }
      else
        HandleControlMessageReceived(sender, args);
    }

    private void controlDevice_MessageSent(Object sender, DeviceMessageEventArgs args)
    {
      String CLASS_METHOD = "::controlDevice_MessageSent";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Same marshalling as for received messages.
      if(this.InvokeRequired)
      {
        try
        {
          this.BeginInvoke(EventHandlerControlDeviceMessageSent, new Object[] { sender, args });
        }
        catch(Exception ex)
        {
          String text = ": BeginInvoke Exception: " + ex.ToString();

          Debugging.TRACE_EVENT(
            TraceEventType.Error, Debugging.EVENT_ERROR,
            className + CLASS_METHOD + text);
        }
      }
      else
        HandleControlMessageSent(sender, args);
    }

    private void textBoxSendCommand_TextChanged(object sender, EventArgs e)
    {
      String CLASS_METHOD = "::textBoxSendCommand_TextChanged";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Keeps Send enabled only while the box holds text. For example, clearing the last character
      // disables the button.
      if(String.IsNullOrEmpty(this.TextBoxSendCommand.Text))
      {
        SetControlEnableState(ButtonSend, false);
      }
      else
      {
        SetControlEnableState(ButtonSend, true);
      }
    }

    private void buttonSend_Click(Object sender, EventArgs e)
    {
      String CLASS_METHOD = "::buttonSend_Click";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Sends the raw box text; the box is not cleared afterwards.
      SendCustomCommand(this.TextBoxSendCommand.Text);
    }

    private void checkBoxEnable_CheckedChanged(object sender, EventArgs e)
    {
      String CLASS_METHOD = "::checkBoxEnable_CheckedChanged";

      Debugging.TRACE_EVENT(
        TraceEventType.Verbose, Debugging.EVENT_VERBOSE,
        className + CLASS_METHOD);

      // Only MessageReceived and MessageSent are toggled; PropertyChanged stays attached, so the
      // enabled state keeps tracking the device.
      if(CheckBoxEnable.Checked)
      {
        SubscribeControlDeviceEvents(ControlDevice);
      }
      else
      {
        UnsubscribeControlDeviceEvents(ControlDevice);
      }
    }

    #endregion //control event sinks

    #endregion // event sinks

    #region InitializeComponent

    protected override void Dispose(bool disposing)
    {
      // Owned components are released only on the disposing path.
      if(disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);

      // Runs after base disposal and on both the disposing and the finalizer path, always
      // detaching from the current device.
      dispose();
    }

    /// <summary>
    /// Adds the Enable checkbox, the command box and the Send button to the base class's
    /// PanelBottom and positions them. The Send button starts disabled, and the button and checkbox
    /// captions come from StringResourceManager.
    /// </summary>
    private void InitializeComponent()
    {
      this.ButtonSend = new System.Windows.Forms.Button();
      this.TextBoxSendCommand = new System.Windows.Forms.TextBox();
      this.CheckBoxEnable = new System.Windows.Forms.CheckBox();
      this.PanelBottom.SuspendLayout();
      this.PanelMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // TextBoxMessageConsole
      // 
      this.TextBoxMessageConsole.Size = new System.Drawing.Size(590, 320);
      // 
      // ButtonClear
      // 
      this.ButtonClear.Location = new System.Drawing.Point(67, 6);
      // 
      // ButtonPause
      // 
      this.ButtonPause.Location = new System.Drawing.Point(3, 6);
      // 
      // CheckBoxTimeStamp
      // 
      this.CheckBoxTimeStamp.Location = new System.Drawing.Point(195, 10);
      // 
      // ButtonSave
      // 
      this.ButtonSave.Location = new System.Drawing.Point(131, 6);
      // 
      // PanelBottom
      // 
      this.PanelBottom.Controls.Add(this.CheckBoxEnable);
      this.PanelBottom.Controls.Add(this.TextBoxSendCommand);
      this.PanelBottom.Controls.Add(this.ButtonSend);
      this.PanelBottom.Controls.SetChildIndex(this.CheckBoxTimeStamp, 0);
      this.PanelBottom.Controls.SetChildIndex(this.ButtonSend, 0);
      this.PanelBottom.Controls.SetChildIndex(this.ButtonClear, 0);
      this.PanelBottom.Controls.SetChildIndex(this.TextBoxSendCommand, 0);
      this.PanelBottom.Controls.SetChildIndex(this.ButtonSave, 0);
      this.PanelBottom.Controls.SetChildIndex(this.CheckBoxEnable, 0);
      this.PanelBottom.Controls.SetChildIndex(this.ButtonPause, 0);
      // 
      // ButtonSend
      // 
      this.ButtonSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ButtonSend.Enabled = false;
      this.ButtonSend.Location = new System.Drawing.Point(529, 6);
      this.ButtonSend.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
      this.ButtonSend.Name = "ButtonSend";
      this.ButtonSend.Size = new System.Drawing.Size(58, 23);
      this.ButtonSend.TabIndex = 8;
      this.ButtonSend.Text = StringResourceManager.Instance.Send;
      this.ButtonSend.UseVisualStyleBackColor = true;
      this.ButtonSend.Click += new System.EventHandler(this.buttonSend_Click);
      // 
      // TextBoxSendCommand
      // 
      this.TextBoxSendCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.TextBoxSendCommand.Location = new System.Drawing.Point(340, 8);
      this.TextBoxSendCommand.Name = "TextBoxSendCommand";
      this.TextBoxSendCommand.Size = new System.Drawing.Size(183, 20);
      this.TextBoxSendCommand.TabIndex = 7;
      this.TextBoxSendCommand.TextChanged += new System.EventHandler(this.textBoxSendCommand_TextChanged);
      // 
      // CheckBoxEnable
      // 
      this.CheckBoxEnable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.CheckBoxEnable.AutoSize = true;
      this.CheckBoxEnable.Location = new System.Drawing.Point(278, 10);
      this.CheckBoxEnable.Name = "CheckBoxEnable";
      this.CheckBoxEnable.Size = new System.Drawing.Size(58, 17);
      this.CheckBoxEnable.TabIndex = 6;
      this.CheckBoxEnable.Text = StringResourceManager.Instance.Enable;
      this.CheckBoxEnable.UseVisualStyleBackColor = true;
      // 
      // ControlDeviceUserControlMessageConsole
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Name = ControlDeviceUserControlMessageConsole.className;
      this.PanelBottom.ResumeLayout(false);
      this.PanelBottom.PerformLayout();
      this.PanelMain.ResumeLayout(false);
      this.PanelMain.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Protected so derived consoles can use the send controls.
    /// </summary>
    protected System.Windows.Forms.TextBox TextBoxSendCommand;
    protected System.Windows.Forms.Button ButtonSend;
    protected System.Windows.Forms.CheckBox CheckBoxEnable;

    #endregion // InitializeComponet
  }
}
