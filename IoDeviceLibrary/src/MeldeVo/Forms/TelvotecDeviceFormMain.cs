/*
 * Drives the main window of a device-management application by turning the current device
 * selection and routing scheme into the device parts that on-screen panels and child dialogs bind
 * to. When the selection or routing scheme changes, HandleSelectedDeviceChanged and
 * HandleRoutingSchemeChanged walk the control tree recursively. Each user control they reach gets
 * the matching part of the selected device, or the routed multicaster, scheme manager or device
 * manager in non-unicast schemes. Child dialogs are kept in fields and created on demand by the
 * Show methods. Modal ones are disposed by the method that showed them, and modeless ones by
 * HandleChildFormClose or dispose. Communication timeouts are serialised by a lock and replace
 * earlier timeout dialogs for the same device, and startup code upgrades the settings of the
 * referenced libraries and controls and moves audio presets from control to library settings once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using AudioAmplifierLibrary.Devices;
using AudioStreamerLibrary.Devices;
using CameraControllerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Devices;
using ObneVex.Devices;
using MassNotificationControls.UserControls;
using MassNotificationLibrary.Devices;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using RouterLibrary.Devices;
using SpotlightLibrary.Devices;
using VideoStreamerControls.Onvif.Components;
using VideoStreamerControls.Onvif.UserControls;
using VideoStreamerLibrary.Devices;

namespace MeldeVo.Forms
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class TelvotecDeviceFormMain : CommonControls.Forms.DeviceFormMain
    {        
        #region Section - Constants
        /// <summary>
        /// Prefix of every trace message from this class; each method appends its own "::Name" tag
        /// to it.
        /// </summary>
        private const string className = "TelvotecDeviceFormMain";
        #endregion

        #region Section - Variables
        /// <summary>
        /// Modeless automation status window, created on first request and then reused;
        /// HandleChildFormClose and dispose close it down and set the field back to null.
        /// </summary>
        protected FormAutomationEventStatus AutomationEventStatusDialog;
        /// <summary>
        /// This class only closes and disposes this dialog, in HandleChildFormClose and dispose; no
        /// method here creates it.
        /// </summary>
        protected CommonControls.Forms.FormXmlOutputDataGrid CapAlertsDialog;
        /// <summary>
        /// Fetched lazily in LoadSettings from the audio streamer controls' shared instance;
        /// dispose releases it only on a form that is not a child form.
        /// </summary>
        protected AudioStreamerControls.ApplicationDataManager AppDataManager;
        /// <summary>
        /// Guards HandleDeviceCommunicationTimeout; it is created in initializeProperties during
        /// construction.
        /// </summary>
        private Object timeoutLock;
        #endregion


        #region Section - Child Dialogs
        /// <summary>
        /// Modal multicast group editor that lives only while ShowManageGroupsDialog runs, because
        /// that method creates, shows and disposes it itself.
        /// </summary>
        private FormMulticastGroupEditor telvotecGroupsManagerDialog;
        /// <summary>
        /// Modeless tools window. HandleSelectedDeviceChanged and HandleRoutingSchemeChanged keep
        /// its Telvotec, AudioStreamer and Barionet in step with the selection, and closing it
        /// turns off drive monitors on pan-tilt controllers.
        /// </summary>
        protected ITelvotecDeviceDialogTools ToolsDialog;
        /// <summary>
        /// Modeless status window for the selected device; its connect toggle event is wired to the
        /// base class connect handler while it exists.
        /// </summary>
        protected TelvotecDeviceDialogStatus StatusDialog;
        /// <summary>
        /// Modeless system status window; HandleDeviceManagerChanged pushes a replaced device
        /// manager into it while it is open.
        /// </summary>
        protected DeviceManagerDialogStatus SystemStatusDialog;

        /// <summary>
        /// Held as Form, though ShowManageDeviceListDialog creates a TelvotecDeviceFormListManager
        /// and casts back to that type to read DeviceListModified.
        /// </summary>
        protected Form TelvotecDeviceListManagerDialog;
        #endregion

        #region Section - Event Handlers - Tools Dialog
        /// <summary>
        /// Delegate instances for the tools dialog events, built once in initializeProperties;
        /// reusing the same instance lets dispose remove exactly the handler that ShowToolsDialog
        /// added.
        /// </summary>
        protected EventHandler EventHandlerAudioFileListChanged;
        /// <summary>
        /// Leads through toolsDialog_PlayAudio to HandlePlayAudio, which writes the start of
        /// playback to the event log.
        /// </summary>
        protected EventHandler EventHandlerPlayAudio;
        protected EventHandler EventHandlerSelectedAudioFileChanged;
        #endregion

        #region Section - Public Properties   - Device Selection

        /// <summary>
        /// Selected device seen as a Telvotec base object; the attributes keep it out of the
        /// designer, serialization and the property grid. Reading gives null for any other
        /// selection or for none.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecBase SelectedTelvotec
        {
            get
            {
                if (SelectedDevice is ITelvotecBase) return SelectedDevice as ITelvotecBase;
                else return null;
            }
            // Writes straight through to the base SelectedDevice, so any ITelvotecBase, or null,
            // is accepted as the new selection.
            set { SelectedDevice = value; }
        }

        /// <summary>
        /// Narrower view of the selection: a device that is ITelvotecBase but not ITelvotecDevice
        /// shows up in SelectedTelvotec yet gives null here, so code that needs the device's parts
        /// reads this property.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecDevice SelectedTelvotecDevice
        {
            get
            {
                if (SelectedDevice is ITelvotecDevice) return SelectedDevice as ITelvotecDevice;
                else return null;
            }
        }

        /// <summary>
        /// Streamer owned by the selected device, regardless of routing scheme; null when no
        /// ITelvotecDevice is selected or the device has no streamer.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAudioStreamerDevice SelectedTelvotecAudioStreamer
        {
            get
            {
                if (SelectedTelvotecDevice != null)
                {
                    return SelectedTelvotecDevice.AudioStreamer;
                }

                return null;
            }
        }

        /// <summary>
        /// Routing-aware streamer: this is the value the tools dialog and the audio panels receive,
        /// while SelectedTelvotecAudioStreamer stays tied to the selected device.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAudioStreamerDevice SelectedAudioStreamer
        {
            get
            {
                // In any non-unicast scheme the multicaster stands in for the selected device's
                // streamer. It is null if Multicaster does not implement IAudioStreamerDevice.
                if (RoutingScheme != RoutingSchemeType.Unicast) return Multicaster as IAudioStreamerDevice;
                else return SelectedTelvotecAudioStreamer;
            }
        }

        /// <summary>
        /// Selected device as a remote audio player, or null when it does not implement
        /// IRemoteAudioPlayer; the routing scheme plays no part here.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IRemoteAudioPlayer SelectedTelvotecRemotePlayer
        {
            get
            {
                if (SelectedDevice is IRemoteAudioPlayer) return (IRemoteAudioPlayer)SelectedDevice;
                else return null;
            }
        }

        /// <summary>
        /// Routing-aware remote player: in any non-unicast scheme the routing scheme manager takes
        /// this role, or null when that manager does not implement IRemoteAudioPlayer.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IRemoteAudioPlayer SelectedRemotePlayer
        {
            get
            {
                if (RoutingScheme != RoutingSchemeType.Unicast) return RoutingSchemeManager as IRemoteAudioPlayer;
                else return SelectedTelvotecRemotePlayer;
            }
        }

        /// <summary>
        /// I/O part handed to discrete I/O panels and the tools dialog; where it comes from depends
        /// on the routing scheme.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDiscreteIoDevice SelectedBarionet
        {
            get
            {
                // In non-unicast schemes the device manager itself serves as the I/O device.
                if (RoutingScheme != RoutingSchemeType.Unicast) return DeviceManager as IDiscreteIoDevice;
                
                // The cast runs on SelectedTelvotecDevice, so the device must implement both
                // ITelvotecDevice and ITelvotecIoDevice to supply an I/O part here.
                ITelvotecIoDevice ioDevice = SelectedTelvotecDevice as ITelvotecIoDevice;
                if (ioDevice != null)
                {
                    return ioDevice.IoDevice;
                }

                return null;
            }
        }
        #endregion

        #region Section - Constructors
        /// <summary>
        /// InitializeComponent builds the designer controls first; initializeProperties then
        /// creates the timeout lock and the tools dialog delegates that later handlers in this
        /// class depend on.
        /// </summary>
        public TelvotecDeviceFormMain()
        {
            string fcn = "::TelvotecDeviceFormMain";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            InitializeComponent();

            initializeProperties();
        }
        #endregion

        #region Section - Event Handlers - Selected and Current Device

        #region Method - HandleDeviceManagerChanged / HandleDeviceListChanged
        /// <summary>
        /// Base handling runs first, then an open system status window is moved to the new manager;
        /// the automation status window keeps the manager it was given when it was created.
        /// </summary>
        protected override void HandleDeviceManagerChanged()
        {
            string fcn = "::HandleDeviceManagerChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            base.HandleDeviceManagerChanged();

            if (SystemStatusDialog != null)
            {
                SystemStatusDialog.DeviceManager = DeviceManager;
            }
        }

        /// <summary>
        /// Only the routing scheme manager's multicast list is refreshed here, and only when a
        /// manager exists; the base handler is not called.
        /// </summary>
        protected override void HandleDeviceListChanged()
        {
            string fcn = "::HandleDeviceListChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            if (RoutingSchemeManager != null)
                RoutingSchemeManager.UpdateMulticastList();
        }
        #endregion

        #region Method - HandleSelectedDeviceChanged / HandleSelectedDevicePropertyChanged
        /// <summary>
        /// Steps run in a fixed order: volume limit, per-device rebinding of the panels, routing
        /// rebinding in non-unicast schemes, dialog updates, then a full property refresh. The
        /// routing pass must follow the per-device pass, or the per-device values would replace the
        /// routed ones.
        /// </summary>
        protected override void HandleSelectedDeviceChanged()
        {
            string fcn = "::HandleSelectedDeviceChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // The volume limit is refreshed from the amplifier library setting each time a Barix
            // streamer is selected. A settings failure is logged and does not stop the selection
            // change.
            if (SelectedTelvotecAudioStreamer != null && SelectedTelvotecAudioStreamer is BarixStreamingDevice)
            {
                try
                {
                    // The limit comes from the shared amplifier library settings, so a change
                    // there takes effect the next time a BarixStreamingDevice is selected.
                    int volumePercentageLimit = AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit;
                    ((BarixStreamingDevice)SelectedTelvotecAudioStreamer).VolumePercentageLimit = volumePercentageLimit;
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Error,
                        2,
                        className + fcn + ": " + 
                        "Error loading settings: " + 
                        ex.ToString());
                }
            }

            // update the device user controls
            foreach (Control c in Controls)
            {
                // Each top-level control starts a recursive walk; selectedTelvotecChanged descends
                // into containers and binds the device user controls it reaches to the selection.
                selectedTelvotecChanged(c, SelectedTelvotec);
            }

            // In multicast or group routing the audio panels follow the routing scheme, not the
            // device. They are rebound after the per-device pass has set them.
            if (RoutingScheme != RoutingSchemeType.Unicast)
            {
                HandleRoutingSchemeChanged();
            }

            // The tools dialog gets the routing-aware streamer and I/O values, so in a non-unicast
            // scheme it works on the routed objects rather than the selected device's own parts.
            if (ToolsDialog != null)
            {
                ToolsDialog.Telvotec = SelectedTelvotec;
                ToolsDialog.AudioStreamer = SelectedAudioStreamer;
                ToolsDialog.Barionet = SelectedBarionet;
            }

            if (StatusDialog != null)
            {
                // Only the device itself is passed, because the status window takes no routed
                // parts.
                StatusDialog.Telvotec = SelectedTelvotec;
            }


            // An empty property name makes the base class treat every property as changed.
            HandleSelectedDevicePropertyChanged(
                new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Traces and forwards to the base class; HandleSelectedDeviceChanged calls it with an
        /// empty property name after its rebinding is done.
        /// </summary>
        protected override void HandleSelectedDevicePropertyChanged(PropertyChangedEventArgs e)
        {
            string fcn = "::HandleSelectedDevicePropertyChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            base.HandleSelectedDevicePropertyChanged(e);
        }
        #endregion

        #region Method - HandleRoutingSchemeChanged
        /// <summary>
        /// Base handling runs first; the routed streamer and player are then read once, so every
        /// panel in the walk receives the same pair.
        /// </summary>
        protected override void HandleRoutingSchemeChanged()
        {
            string fcn = "::UpdateStreamerDevice";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            base.HandleRoutingSchemeChanged();

            IAudioStreamerDevice streamerDevice = SelectedAudioStreamer;
            IRemoteAudioPlayer remotePlayer = SelectedRemotePlayer;

            // update the audio stream device user controls.
            foreach (Control c in Controls)
            {
                // Audio panels and I/O panels are updated in two separate walks over the same
                // top-level control.
                selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);

                // SelectedBarionet is read afresh for each top-level control; in non-unicast
                // schemes it gives the device manager as I/O device.
                selectedBarionetChanged(c, SelectedBarionet);
            }

            // A disposed tools window is skipped; Telvotec is not reassigned here because only the
            // routing, not the selection, has changed.
            if (ToolsDialog != null &&
                !ToolsDialog.IsDisposed)
            {
                ToolsDialog.AudioStreamer = streamerDevice;
                ToolsDialog.Barionet = SelectedBarionet;
            }

        }
        #endregion

        #endregion
        
        #region Section - Event Handlers - Other
        #region Method - UpdateCoordinates
        /// <summary>
        /// This method shows the pan & tilt coordinates in the status label
        /// </summary>
        /// <param name="coordinates">CoordinatesFloatType containing the pan & tilt</param>
        protected void UpdateCoordinates(CoordinatesFloatType coordinates)
        {
            // Pan and Tilt are turned into text with the current culture, so under a culture that
            // uses a decimal comma a pan of 12.5 appears as 12,5.
            string fcn = "::UpdateCoordinates";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);
            
            // The label shows pan and tilt in degrees, for example "(12.5°, -3°)".
            SpringLabelText = "(" + coordinates.Pan.ToString() + "°, " + coordinates.Tilt.ToString() + "°)";
        }
        #endregion
        #endregion
        
        #region Section - Child Dialog Handlers
        
        #region Method - ShowConfigureDialog
        /// <summary>
        /// Picks a configuration dialog by device type, shows it modally, and afterwards offers to
        /// remove the device from the list when the dialog reports that its network details
        /// changed.
        /// </summary>
        protected override void ShowConfigureDialog()
        {
            string fcn = "::ShowConfigureDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // With no Telvotec device selected there is nothing to configure, so the call logs and
            // returns without showing any dialog.
            if (SelectedTelvotecDevice == null)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className + fcn + ": " + "null SelectedTelvotecDevice");

                return;
            }

            // Set only by the dialogs that report list results; it stays false for the pan-tilt
            // dialog and for unsupported types, so no removal prompt follows them.
            bool telvotecListModified = false;
            bool changesApplied = false;

            if (SelectedTelvotecDevice.IsConfigurable)
            {
                // The dialog depends on TelvotecType. For Custom devices, the parts present decide
                // it, in the order router, then audio streamer, then pan-tilt. The pan-tilt dialog
                // reports no list or apply results.
                if ((SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.TELVOTEC_1000X) ||
                    (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS) ||
                    (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U) ||
                    (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.Custom && SelectedTelvotecDevice.HasRouter))
                {
                    // The dialog is created as a child form, positioned relative to this window
                    // and shown modally; its results are read before it is disposed.
                    TelvotecDeviceDialogConfigure configureTelvotecDialog = CreateNewChildForm(
                        typeof(TelvotecDeviceDialogConfigure)) as TelvotecDeviceDialogConfigure;

                    SetChildFormStartPosition(configureTelvotecDialog);

                    configureTelvotecDialog.Telvotec = SelectedTelvotecDevice;
                    configureTelvotecDialog.ShowDialog();
                    // RemoveSelectedDeviceFromList is read after ShowDialog returns but before
                    // Dispose, while the dialog still holds its state.
                    telvotecListModified = configureTelvotecDialog.RemoveSelectedDeviceFromList;
                    changesApplied = configureTelvotecDialog.ChangesApplied;

                    configureTelvotecDialog.Dispose();
                    configureTelvotecDialog = null;
                }
                else if ((SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X) ||
                    (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer) ||
                    (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.Custom && SelectedTelvotecDevice.HasAudioStreamer))
                {
                    // 360X and streamer-only devices, and Custom devices that have a streamer but
                    // no router, use the audio streamer dialog.
                    TelvotecDeviceDialogConfigureAudioStreamer configureTelvotecDialog = CreateNewChildForm(
                        typeof(TelvotecDeviceDialogConfigureAudioStreamer)) as TelvotecDeviceDialogConfigureAudioStreamer;

                    SetChildFormStartPosition(configureTelvotecDialog);

                    configureTelvotecDialog.Telvotec = SelectedTelvotecDevice;
                    configureTelvotecDialog.ShowDialog();
                    telvotecListModified = configureTelvotecDialog.RemoveSelectedDeviceFromList;
                    changesApplied = configureTelvotecDialog.ChangesApplied;

                    configureTelvotecDialog.Dispose();
                    configureTelvotecDialog = null;
                }
                else if (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.Custom && SelectedTelvotecDevice.HasPanTilt)
                {
                    // Reached only by Custom devices with neither router nor streamer; this dialog
                    // exposes no list or apply results.
                    TelvotecDeviceDialogAdvanced configurePanTiltDialog = CreateNewChildForm(
                        typeof(TelvotecDeviceDialogAdvanced)) as TelvotecDeviceDialogAdvanced;

                    SetChildFormStartPosition(configurePanTiltDialog);

                    configurePanTiltDialog.Telvotec = SelectedTelvotecDevice;
                    configurePanTiltDialog.ShowDialog();
                    configurePanTiltDialog.Dispose();
                    configurePanTiltDialog = null;
                }
                else if (SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.Ixvilix_Edge ||
                    SelectedTelvotecDevice.TelvotecType == TelvotecDeviceTypes.TELVOTEC_NXT)
                {
                    // Ixvilix_Edge and TELVOTEC_NXT are handled by the Mns configuration dialog,
                    // not by the dialog that the MNS types use in the first branch.
                    TelvotecDeviceDialogConfigureTelvotecMns configureTelvotecDialog = CreateNewChildForm(
                        typeof(TelvotecDeviceDialogConfigureTelvotecMns)) as TelvotecDeviceDialogConfigureTelvotecMns;

                    SetChildFormStartPosition(configureTelvotecDialog);

                    configureTelvotecDialog.Telvotec = SelectedTelvotecDevice;
                    configureTelvotecDialog.ShowDialog();
                    telvotecListModified = configureTelvotecDialog.RemoveSelectedDeviceFromList;
                    changesApplied = configureTelvotecDialog.ChangesApplied;

                    configureTelvotecDialog.Dispose();
                    configureTelvotecDialog = null;
                }
                else
                {
                    // A configurable device that matches no branch, such as a Custom device with
                    // no router, streamer or pan-tilt, ends here.
                    ShowNotImplementedDialog();

                    Debugging.TRACE_EVENT(
                        TraceEventType.Error,
                        2,
                        className + fcn + ": " + 
                        "Can't configure SelectedTelvotecDevice.TelvotecType: " + SelectedTelvotecDevice.TelvotecType.ToString());
                }
            }
            else
            {
                // Devices whose IsConfigurable is false get the same not-implemented notice as
                // unknown types.
                ShowNotImplementedDialog();

                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className + fcn + ": " + 
                    "Can't configure SelectedTelvotecDevice.TelvotecType: " + SelectedTelvotecDevice.TelvotecType.ToString());
                

            }
            
            //if the user has changed their devices ip address in the configuration dialog then 
            //they will need to remove it from the list manually, so ask them if they want to
            //remove it and do it for them
            if (telvotecListModified)
            {
                string message = "Device Changed";
                MessageBoxIcon icon = MessageBoxIcon.Question;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                // The name comes from the device manager's current selection; when it is empty and
                // the device is a network device, its RemoteIpAddress identifies it in the prompt
                // instead.
                string s = DeviceManager.SelectedDevice.DeviceName;
                if (string.IsNullOrEmpty(s))
                {
                    INetworkDevice networkDevice = DeviceManager.SelectedDevice as INetworkDevice;
                    if (networkDevice != null)
                    {
                        s = networkDevice.RemoteIpAddress;
                    }
                }
                // If both name and address are missing, the device part of the prompt is simply
                // left blank.
                string s2 = "The network information for the following device has changed: " + s + Environment.NewLine + "Remove device from list?";

                DialogResult result = ShowMessageDialog(s2, message, buttons, icon);

                if (result == DialogResult.Yes)
                {
                    // The entry is removed by the manager's selected index, then the list is saved
                    // and loaded again so the manager holds what was just written.
                    DeviceManager.RemoveDevice(DeviceManager.SelectedDeviceIndex);
                    DeviceManager.SaveDeviceList();
                    DeviceManager.LoadDeviceList();
                }
            }

            // The list manager opens whenever the device changed, even if the user declined
            // removal, so the entry can still be edited by hand.
            if (telvotecListModified)
            {
                ShowManageDeviceListDialog();
            }
            
        }
        #endregion

        #region Method - ShowManageDeviceListDialog
        /// <summary>
        /// Opens the device list editor modally. The connection check may stop it, the list is
        /// saved before editing and reloaded only if the editor changed it, and a previously wanted
        /// connection is restored afterwards.
        /// </summary>
        protected override void ShowManageDeviceListDialog()
        {
            string fcn = "::ShowManageDeviceListDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // Without a manager there is no list to edit, so nothing is shown.
            if (DeviceManager == null)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className + fcn + ": " + 
                    "DeviceManager == null");

                return;
            }

            // The connect state is captured before the dialog opens, because editing the list can
            // change DeviceManager.Connected. An empty list counts as requiring a connection, so
            // newly added devices get connected on startup settings.
            bool telvotecConnectStateRequired = false;
            if (DeviceManager.DeviceCount > 0)
            {
                telvotecConnectStateRequired = DeviceManager.Connected;
            }
            else
            {
                telvotecConnectStateRequired = true;
            }

            // Here a true result means the user should not continue, so the method returns without
            // saving. The groups dialog uses the same call with the opposite meaning.
            if (GetDeviceManagerConnectedStatus(false, CommonControls.StringResourceManager.GetString("StringManageDeviceList").ToLower(), true))
            {
                return;
            }
            // Runs only when the user chose to continue, so a cancelled request leaves the stored
            // list untouched.
            SaveDeviceManager();

            // Any earlier list manager is taken out of ChildFormList before disposal, so the child
            // list never holds a disposed form.
            if (TelvotecDeviceListManagerDialog != null)
            {
                // Remove the form from the child form list.
                if (ChildFormList != null &&
                    ChildFormList.Contains(TelvotecDeviceListManagerDialog))
                {
                    ChildFormList.Remove(TelvotecDeviceListManagerDialog);
                }

                TelvotecDeviceListManagerDialog.Dispose();
                TelvotecDeviceListManagerDialog = null;
            }

            // A new editor is built for each call and then shown modally.
            TelvotecDeviceListManagerDialog = CreateNewChildForm(
                typeof(TelvotecDeviceFormListManager)) as TelvotecDeviceFormListManager;

            DialogResult d = TelvotecDeviceListManagerDialog.ShowDialog();
            if (d == DialogResult.OK)
            {
                // Reloading happens only on OK with a changed list; Cancel, or OK with no edits,
                // keeps the manager's current list.
                if (((TelvotecDeviceFormListManager)TelvotecDeviceListManagerDialog).DeviceListModified)
                    LoadDeviceManager();
            }

            // The editor is disposed here because HandleChildFormClose returns early for it.
            TelvotecDeviceListManagerDialog.Dispose();
            TelvotecDeviceListManagerDialog = null;

            // The reconnect happens only if a connection was wanted before, connect-on-startup is
            // on, and the list is not empty after editing.
            if (telvotecConnectStateRequired &&
                MeldeVo.Properties.Settings.Default.SettingConnectOnStartup &&
                DeviceManager.DeviceCount > 0)
            {
                // Example: connected before with 3 devices, connect-on-startup on and 2 devices
                // left after editing, so Connect runs; with 0 devices left it does not.
                DeviceManager.Connect();
            }
        }
        #endregion

        #region Method - ShowManageGroupsDialog
        /// <summary>
        /// Opens the multicast group editor modally after the connection check and reloads the
        /// routing groups when the editor reports changes.
        /// </summary>
        protected override void ShowManageGroupsDialog()
        {
            string fcn = "::ShowManageGroupsDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // Both managers are needed: the editor works on the device manager and the groups
            // belong to the routing scheme manager.
            if (DeviceManager == null ||
                RoutingSchemeManager == null)
            {
                ShowNotImplementedDialog();
                return;
            }
            
            // The dialog opens only when a device manager connection is confirmed.
            if (!GetDeviceManagerConnectedStatus(true, CommonControls.StringResourceManager.GetString("StringManageTELVOTECGroups"), true))
            {
                return;
            }

            // SaveMulticastList runs before the editor opens, so the editor sees the current
            // groups on disk. The list is reloaded only if the editor reports Modified.
            if (telvotecGroupsManagerDialog == null || telvotecGroupsManagerDialog.IsDisposed)
            {
                RoutingSchemeManager.SaveMulticastList();

                telvotecGroupsManagerDialog = CreateNewChildForm(
                    typeof(FormMulticastGroupEditor)) as FormMulticastGroupEditor;

                telvotecGroupsManagerDialog.DeviceManager = DeviceManager;

                telvotecGroupsManagerDialog.ShowDialog();

                if (telvotecGroupsManagerDialog.Modified)
                {
                    try
                    {
                        // A reload failure is shown to the user as an error and does not stop the
                        // editor from being disposed.
                        RoutingSchemeManager.LoadMulticastList();
                    }
                    catch (Exception ex)
                    {
                        ShowErrorDialog(ex.Message);
                    }
                }

                // Disposed here by the method that showed it; HandleChildFormClose leaves this
                // editor alone.
                telvotecGroupsManagerDialog.Dispose();
                telvotecGroupsManagerDialog = null;
            }
            else
            {
                // An editor that is still live is raised instead of a second one being created.
                telvotecGroupsManagerDialog.BringToFront();
            }
        }
        #endregion

        #region Method - ShowAutomationEventStatusDialog

        /// <summary>
        /// Shows the automation event status window without blocking the main form.
        /// </summary>
        protected override void ShowAutomationEventStatusDialog()
        {
            string fcn = "::ShowAutomationEventStatusDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // This dialog is created once and reused. HandleChildFormClose clears the field when
            // it closes, so the next call builds a new one.
            if (AutomationEventStatusDialog == null)
            {
                AutomationEventStatusDialog = CreateNewChildForm(
                    typeof(FormAutomationEventStatus)) as FormAutomationEventStatus;

                // The manager is set only at creation; a later manager change does not reach this
                // window.
                AutomationEventStatusDialog.DeviceManager = DeviceManager;
            }

            // Show followed by BringToFront also raises a window that is already open behind
            // others.
            AutomationEventStatusDialog.Show();
            AutomationEventStatusDialog.BringToFront();
        }

        #endregion

        #region Method - ShowOptionsAndSettingsDialog()
        /// <summary>
        /// Shows the options dialog modally through the base overload, then closes this form when
        /// the dialog asked for a restart.
        /// </summary>
        protected override void ShowOptionsAndSettingsDialog()
        {
            string fcn = "::ShowOptionsAndSettingsDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // A plain new dialog, not a child form, is made for each call.
            FormTelvotecDeviceOptions dialog = new FormTelvotecDeviceOptions();

            ShowOptionsAndSettingsDialog(dialog, true);
            // Restarting is read before the dialog is disposed, while its state is still valid.
            Restarting = dialog.RestartApplication;

            dialog.Dispose();
            dialog = null;

            // Closing the form is how the restart requested by the options dialog is carried out.
            if (Restarting)
            {
                Close();
            }
        }
        #endregion

        #region Method - ShowStatusDialog
        /// <summary>
        /// Shows the selected device's status window without blocking, creating it when no live one
        /// exists.
        /// </summary>
        protected override void ShowStatusDialog()
        {
            string fcn = "::ShowStatusDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // A disposed window counts as absent, so a new one is built.
            if (StatusDialog == null ||
                StatusDialog.IsDisposed)
            {
                StatusDialog = CreateNewChildForm(
                    typeof(TelvotecDeviceDialogStatus)) as TelvotecDeviceDialogStatus;

                // The status dialog's connect toggle is routed to the base class's selected-device
                // connect handler. The subscription is removed in dispose.
                StatusDialog.TelvotecConnectToggle += EventHandlerDeviceManagerSelectedDeviceConnectToggle;

                // Later selection changes reach this window through HandleSelectedDeviceChanged.
                StatusDialog.Telvotec = SelectedTelvotec;

                StatusDialog.Show();
            }
            else
            {
                StatusDialog.BringToFront();
            }
        }
        #endregion

        #region Method - ShowToolsDialog
        /// <summary>
        /// Shows the tools window without blocking, creating and wiring it when no live one exists.
        /// </summary>
        protected override void ShowToolsDialog()
        {
            string fcn = "::ShowToolsDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            if (ToolsDialog == null ||
                ToolsDialog.IsDisposed)
            {
                ToolsDialog = CreateNewChildForm(
                    typeof(TelvotecDeviceDialogTools)) as TelvotecDeviceDialogTools;

                // These are the same three values HandleSelectedDeviceChanged assigns, so a new
                // window starts in step with the selection and the routing scheme.
                ToolsDialog.Telvotec = SelectedTelvotec;

                ToolsDialog.AudioStreamer = SelectedAudioStreamer;

                ToolsDialog.Barionet = SelectedBarionet;

                // The stored delegate instances are added, so dispose can remove them by the same
                // instances.
                ToolsDialog.AudioFileListChanged += EventHandlerAudioFileListChanged;

                ToolsDialog.PlayAudio += EventHandlerPlayAudio;

                ToolsDialog.SelectedAudioFileChanged += EventHandlerSelectedAudioFileChanged;

                ToolsDialog.Show();
            }
            else
            {
                ToolsDialog.BringToFront();
            }
        }
        #endregion

        #region Method - ShowSystemStatusDialog
        /// <summary>
        /// Shows the system status window without blocking, creating it bound to the current
        /// manager when no live one exists.
        /// </summary>
        protected override void ShowSystemStatusDialog()
        {
            string fcn = "::ShowSystemStatusDialog";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            if (SystemStatusDialog == null ||
                SystemStatusDialog.IsDisposed)
            {
                SystemStatusDialog = CreateNewChildForm(
                    typeof(DeviceManagerDialogStatus)) as DeviceManagerDialogStatus;

                SystemStatusDialog.DeviceManager = DeviceManager;

                SystemStatusDialog.Show();
            }
            else
            {
                SystemStatusDialog.BringToFront();
            }
        }
        #endregion
        #endregion
        
        #region Method - SubscribeSelectedDeviceEvents

        /// <summary>
        /// Base subscriptions come first; then an ITelvotecDevice's connection progress and
        /// completion events go to the base class handlers held in EventHandlerProgressChanged and
        /// EventHandlerRunWorkerCompleted.
        /// </summary>
        protected override void SubscribeSelectedDeviceEvents(ICommunicationsDevice value)
        {
            string fcn = "::OnSubscribeSelectedDeviceEvents";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            base.SubscribeSelectedDeviceEvents(value);

            // Connection progress and completion are wired only for Telvotec devices. The
            // unsubscribe must match this exactly, or a deselected device keeps calling into this
            // form.
            if (value != null && value is ITelvotecDevice)
            {
                ITelvotecDevice device = value as ITelvotecDevice;
                device.ConnectProgressChanged += EventHandlerProgressChanged;
                device.ConnectionComplete += EventHandlerRunWorkerCompleted;
            }                
        }
        #endregion

        #region Method - UnsubscribeSelectedDeviceEvents

        /// <summary>
        /// Mirrors SubscribeSelectedDeviceEvents: the base part is undone first, then the two
        /// connection events are removed with the same handler instances.
        /// </summary>
        protected override void UnsubscribeSelectedDeviceEvents(ICommunicationsDevice value)
        {
            string fcn = "::UnsubscribeSelectedDeviceEvents";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            base.UnsubscribeSelectedDeviceEvents(value);

            if (value != null && value is ITelvotecDevice)
            {
                ITelvotecDevice device = value as ITelvotecDevice;
                device.ConnectProgressChanged -= EventHandlerProgressChanged;
                device.ConnectionComplete -= EventHandlerRunWorkerCompleted;
            }
        }
        #endregion

        #region Method - HandleDeviceCommunicationTimeout

        /// <summary>
        /// Handles a device communication timeout under timeoutLock. Invalid arguments are logged
        /// and dropped, a Telvotec device being configured gets no dialog, and older dialogs for
        /// the same device are closed. The base class then shows the new dialog, which is set to
        /// hide its port number.
        /// </summary>
        protected override void HandleDeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            string fcn = "::HandleDeviceCommunicationTimeout";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // The lock serialises timeout handling so the dialog list is not scanned and changed
            // by two notifications at once.
            lock (timeoutLock)
            {
                // A null event or device cannot be matched to any dialog, so the notification is
                // dropped with a warning.
                if (e == null)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        4,
                        className + fcn + ": " + "e == null");

                    return;
                }

                if (e.CommunicationsDevice == null)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        4,
                        className + fcn + ": " + 
                        "(e.CommunicationsDevice is CommonLibrary.Devices.ICommunicationsDevice) == false");

                    return;
                }

                // For a Telvotec device, older timeout dialogs are closed before the base class
                // opens a new one. That way one device, including any of its parts, shows at most
                // one timeout dialog.
                if (e.CommunicationsDevice is ITelvotecDevice)
                {
                    ITelvotecDevice telvotecDevice = e.CommunicationsDevice as ITelvotecDevice;

                    // no timeout dialogs while the device is being configured
                    if (telvotecDevice.ConfigureState)
                    {
                        // Returning here also skips the base handler, so no timeout dialog appears
                        // at all during configuration.
                        return;
                    }

                    // close the timeout dialogs that belong to this device
                    for (int i = DeviceCommunicationTimeoutDialogList.Count - 1; i >= 0; i--)
                    {
                        // The loop counts down, so if closing a dialog takes it out of the list,
                        // the entries still to be visited keep their indices.
                        CommonControls.Forms.DeviceDialogCommunicationTimeout timeoutDialog = DeviceCommunicationTimeoutDialogList[i];

                        // A dialog with no device is closed too, as is any dialog whose device is
                        // this device or one of its parts according to Contains.
                        if (timeoutDialog.CommunicationsDevice == null ||
                            telvotecDevice.Contains(timeoutDialog.CommunicationsDevice as INetworkDevice))
                        {
                            timeoutDialog.Close();
                            timeoutDialog.Dispose();
                        }
                    }
                }

                // The count is taken before the base call so the code can tell afterwards whether
                // the base handler added a dialog. The newest dialog is taken to be the last one
                // in the list.
                int dialogCount = 0;
                // A null list counts as zero dialogs for the comparison after the base call.
                if (DeviceCommunicationTimeoutDialogList != null)
                {
                    dialogCount = DeviceCommunicationTimeoutDialogList.Count;
                }

                base.HandleDeviceCommunicationTimeout(sender, e);

                // The port number is hidden only when this call added a dialog, for example when
                // the count went from 2 to 3. Dialogs that were already open keep their setting.
                if (e.CommunicationsDevice is ITelvotecDevice &&
                    DeviceCommunicationTimeoutDialogList.Count > 0 &&
                    DeviceCommunicationTimeoutDialogList.Count > dialogCount)
                {
                    CommonControls.Forms.NetworkDeviceDialogCommunicationTimeout networkTimeoutDialog = 
                        DeviceCommunicationTimeoutDialogList[DeviceCommunicationTimeoutDialogList.Count - 1] as CommonControls.Forms.NetworkDeviceDialogCommunicationTimeout;

                    if (networkTimeoutDialog != null)
                    {
                        // Only network timeout dialogs have this option; other dialog types are
                        // left as they are.
                        networkTimeoutDialog.ShowPortNumber = false;
                    }
                }
            }
        }
        #endregion

        #region Method - InitializeAudioStreamerUserControl
        /// <summary>
        /// Binds the first matching audio panel interface to the selected device's streamer or its
        /// controller and returns true. It returns false when no audio interface matches or the
        /// device is not an ITelvotecDevice, and initializeDeviceUserControl uses the result to
        /// decide on its fallbacks.
        /// </summary>
        protected bool InitializeAudioStreamerUserControl(CommonControls.UserControls.IDeviceUserControl control, ITelvotecBase telvotec)
        {
            string fcn = "::InitializeAudioStreamerUserControl";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // Only ITelvotecDevice has an audio streamer. For any other device no binding is made
            // and false is returned.
            if (!(telvotec is ITelvotecDevice))
            {
                return false;
            }

            // A null streamer is passed on unchanged, which unbinds audio panels for devices
            // without a streamer.
            IAudioCompositeDevice audioStreamer = ((ITelvotecDevice)telvotec).AudioStreamer;
            IAudioControllerDevice audioController = null;

            if (audioStreamer != null)
            {
                // The audio controller exists only on Barix streamers. For any other streamer the
                // controller panels are bound to null.
                if (audioStreamer is BarixStreamingDevice)
                {
                    // Example: a BarixStreamingDevice whose controller is not a custom-firmware
                    // controller still binds a custom firmware panel, but the as-cast below gives
                    // that panel null.
                    audioController = ((BarixStreamingDevice)audioStreamer).AudioController;
                }
            }

            bool initialized = false;

            // The checks run in order and only the first match is bound. More specific Barix
            // interfaces must stay ahead of the general streamer and controller interfaces.
            if (control is AudioStreamerControls.UserControls.IBarixUserControl)
            {
                ((AudioStreamerControls.UserControls.IBarixUserControl)control).BarixDevice = audioStreamer as BarixStreamingDevice;
                initialized = true;
            }
            else if (control is AudioStreamerControls.UserControls.IAudioStreamerUserControl)
            {
                ((AudioStreamerControls.UserControls.IAudioStreamerUserControl)control).AudioStreamer = audioStreamer;
                initialized = true;
            }
            else if (control is AudioStreamerControls.UserControls.IBarixCustomTelvotecFirmwareControllerUserControl)
            {
                ((AudioStreamerControls.UserControls.IBarixCustomTelvotecFirmwareControllerUserControl)control).AudioController = 
                    audioController as IBarixControllerCustomTelvotecFirmware;
                initialized = true;
            }
            else if (control is AudioStreamerControls.UserControls.IBarixStreamingClientControllerUserControl)
            {
                ((AudioStreamerControls.UserControls.IBarixStreamingClientControllerUserControl)control).AudioController = 
                    audioController as IBarixControllerStreamingClient;
                initialized = true;
            }
            else if (control is AudioStreamerControls.UserControls.IBarixStandardFirmwareControllerUserControl)
            {
                ((AudioStreamerControls.UserControls.IBarixStandardFirmwareControllerUserControl)control).AudioController = 
                    audioController as IBarixControllerStandardFirmware;
                initialized = true;
            }
            else if (control is AudioStreamerControls.UserControls.IAudioControllerUserControl)
            {
                ((AudioStreamerControls.UserControls.IAudioControllerUserControl)control).AudioController = audioController;
                initialized = true;
            }

            // A false result still lets initializeDeviceUserControl try its other interfaces
            // before any fallback.
            return initialized;
        }
        #endregion

        #region Method - UpgradeSettings
        /// <summary>
        /// Upgrades the settings of each referenced library and control assembly, moves audio
        /// presets from control settings to library settings, then runs the base upgrade.
        /// </summary>
        protected override void UpgradeSettings()
        {
            string fcn = "::UpgradeSettings";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // library settings
            AudioAmplifierLibrary.DataManager.Instance.Upgrade();
            // Library settings are upgraded before control settings, so the preset move further
            // down reads upgraded library presets.
            AudioStreamerLibrary.DataManager.Instance.Upgrade();
            CameraControllerLibrary.DataManager.Instance.Upgrade();
            ObneVex.DataManager.Instance.Upgrade();
            NAudio.DataManager.Instance.Upgrade();
            PanTiltLibrary.DataManager.Instance.Upgrade();
            RouterLibrary.DataManager.Instance.Upgrade();
            IoDeviceLibrary.DataManager.Instance.Upgrade();
            MassNotificationLibrary.DataManager.Instance.Upgrade();
            SpotlightLibrary.DataManager.Instance.Upgrade();
            VideoStreamerLibrary.DataManager.Instance.Upgrade();

            // control settings
            AudioAmplifierControls.Properties.Settings.Default.Upgrade();
            AudioAmplifierControls.Properties.Settings.Default.Save();

            // Upgraded without an immediate save; the save comes after the preset move, so one
            // write stores both.
            AudioStreamerControls.Properties.Settings.Default.Upgrade();

            // move the audio presets from the control settings to the library settings
            System.Collections.Specialized.StringCollection controlPresets = 
                AudioStreamerControls.Properties.Settings.Default.SettingAudioPresets;
            // A null or empty control list means there is nothing to move, though the control
            // settings are still saved below.
            if (controlPresets != null && controlPresets.Count > 0)
            {
                System.Collections.Specialized.StringCollection libraryPresets = 
                    AudioStreamerLibrary.DataManager.Instance.SettingAudioPresets;

                // Presets move into the library settings only when the library has none. A single
                // empty entry counts as none. Existing library presets are never overwritten, but
                // the control copy is cleared either way, so the move happens at most once.
                if (libraryPresets == null || 
                    libraryPresets.Count == 0 ||
                    (libraryPresets.Count == 1 && string.IsNullOrEmpty(libraryPresets[0])))
                {
                    // A new collection is built, so the library setting does not share the
                    // instance that is cleared just below.
                    System.Collections.Specialized.StringCollection presets = new System.Collections.Specialized.StringCollection();
                    // Example: control presets A, B and C with a library list holding only one
                    // empty string give a library list of A, B and C; a library list that already
                    // holds two presets is kept, and the control list is still emptied.
                    foreach (string preset in controlPresets)
                    {
                        presets.Add(preset);
                    }

                    AudioStreamerLibrary.DataManager.Instance.SettingAudioPresets = presets;
                    // The library settings are saved only when presets were moved into them.
                    AudioStreamerLibrary.DataManager.Instance.Save();
                }

                AudioStreamerControls.Properties.Settings.Default.SettingAudioPresets.Clear();
            }
            // This save persists the upgrade and also the cleared presets list.
            AudioStreamerControls.Properties.Settings.Default.Save();

            // Each remaining assembly is upgraded and saved straight away, with no data moved
            // between them.
            CameraControllerControls.Properties.Settings.Default.Upgrade();
            CameraControllerControls.Properties.Settings.Default.Save();
            MeldeVo.Properties.Settings.Default.Upgrade();
            MeldeVo.Properties.Settings.Default.Save();
            NAudioControls.Properties.Settings.Default.Upgrade();
            NAudioControls.Properties.Settings.Default.Save();
            PanTiltControls.Properties.Settings.Default.Upgrade();
            PanTiltControls.Properties.Settings.Default.Save();
            RouterControls.Properties.Settings.Default.Upgrade();
            RouterControls.Properties.Settings.Default.Save();
            IoDeviceControls.Properties.Settings.Default.Upgrade();
            IoDeviceControls.Properties.Settings.Default.Save();
            MassNotificationControls.Properties.Settings.Default.Upgrade();
            MassNotificationControls.Properties.Settings.Default.Save();
            SpotlightControls.Properties.Settings.Default.Upgrade();
            SpotlightControls.Properties.Settings.Default.Save();
            VideoStreamerControls.Onvif.Properties.Settings.Default.Upgrade();
            VideoStreamerControls.Onvif.Properties.Settings.Default.Save();

            // The base upgrade runs last, after all the assemblies listed here.
            base.UpgradeSettings();
        }
        #endregion

        #region Method - LoadSettings
        protected override void LoadSettings()
        {
            string fcn = "::LoadSettings";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // The application data manager is fetched once. A failed fetch is logged and settings
            // still load. Exceptions from the base load are logged, not thrown, so startup
            // continues.
            if (AppDataManager == null)
            {
                // The as-cast gives null if the shared instance is of another type, which leads to
                // the warning below.
                AppDataManager = AudioStreamerControls.ApplicationDataManager.Instance as AudioStreamerControls.ApplicationDataManager;
            }

            if (AppDataManager == null)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className + fcn + ": " + "Could not create ApplicationDataManager.");
            }

            try
            {
                base.LoadSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className + fcn + ": " + 
                    "Error loading settings: " + 
                    ex.ToString());
            }
        }
        #endregion

        #region Section - Tools Dialog Handlers
        /// <summary>
        /// Hook for subclasses, reached through toolsDialog_AudioFileListChanged; here it only
        /// traces.
        /// </summary>
        protected virtual void HandleAudioFileListChanged()
        {
            string fcn = "::HandleAudioFileListChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);
        }

        /// <summary>
        /// Builds a log line for the start of audio playback from the sender and event data, puts
        /// the routing target in front of it and writes it to the Application log.
        /// </summary>
        protected virtual void HandlePlayAudio(object sender, EventArgs e)
        {
            string fcn = "::HandlePlayAudio";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            string source = string.Empty;
            string volume = string.Empty;

            // Source order: a control's Name, then a string sender as it is, then any other
            // object's ToString; a null sender leaves the source empty.
            if (sender is Control)
            {
                source = ((Control)sender).Name;
            }
            else if (sender is string)
            {
                source = (string)sender;
            }
            else if (sender != null)
            {
                source = sender.ToString();
            }

            if (e is CommonControls.Components.TextEventArgs)
            {
                // Text from TextEventArgs is appended to the source. A PlayAudioEventArgs instead
                // adds a SetVolume field to the log line.
                source = source + EventLoggerDelimiter.ToString() + ((CommonControls.Components.TextEventArgs)e).Text;
            }
            else if (e is AudioStreamerControls.Components.PlayAudioEventArgs)
            {
                volume = EventLoggerDelimiter.ToString() + "SetVolume" + 
                    EventLoggerDelimiter.ToString() + ((AudioStreamerControls.Components.PlayAudioEventArgs)e).SetVolume.ToString();
            }

            // The message starts with the delimiter, which keeps it apart from the target that is
            // placed in front of it in WriteLine.
            string message = EventLoggerDelimiter.ToString() + "AudioPlaybackState" + 
                EventLoggerDelimiter.ToString() + source + "Starting audio playback";

            if (!string.IsNullOrEmpty(volume))
            {
                message = message + EventLoggerDelimiter.ToString() + volume;
            }

            string target = string.Empty;
            // Unicast with no selection leaves the target empty, so the logged line starts with
            // the message itself.
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                // In unicast mode the selected device's address is logged when one is selected.
                // For a group the scheme name is logged as the target.
                if (SelectedTelvotec != null)
                    target = SelectedTelvotec.RemoteIpAddress;
            }
            else
            {
                // The enum member name of the routing scheme serves as the target.
                target = RoutingScheme.ToString();
            }

            // The same message, without the target, also goes to the trace log.
            Debugging.TRACE_EVENT(
                TraceEventType.Critical,
                8,
                className + fcn + ": " + message);

            WriteLine(target + message, "Application");
        }

        /// <summary>
        /// Hook for subclasses, reached through toolsDialog_SelectedAudioFileChanged; here it only
        /// traces.
        /// </summary>
        protected virtual void HandleSelectedAudioFileChanged()
        {
            string fcn = "::HandleSelectedAudioFileChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);
        }
        #endregion

        #region Method - GetNetworkDeviceEndPoint
        /// <summary>
        /// Parses an end point of the form "address:port" or "rtp://address:port".
        /// </summary>
        protected NetworkDeviceEndPoint GetNetworkDeviceEndPoint(string endPoint)
        {
            string fcn = "::GetNetworkDeviceEndPoint";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            if (string.IsNullOrEmpty(endPoint))
            {
                // An empty input gives a default end point rather than null, the same result as
                // every other rejected input.
                return new NetworkDeviceEndPoint();
            }

            string[] parts = endPoint.Split(':');

            string address = string.Empty;
            string port = string.Empty;

            // The length check makes sure something is left after the two characters that
            // Substring drops.
            if (parts.Length == 3 && parts[0] == "rtp" && parts[1].Length > 2)
            {
                address = parts[1].Substring(2);
                port = parts[2];
            }
            else if (parts.Length == 2)
            {
                address = parts[0];
                port = parts[1];
            }
            else
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className + fcn + ": " + "end point format not supported: " + endPoint);

                return new NetworkDeviceEndPoint();
            }

            // The all-zeros address is handled like a missing address and gives the default end
            // point.
            if (string.IsNullOrEmpty(address) || address == "0.0.0.0")
            {
                return new NetworkDeviceEndPoint();
            }

            // If the port does not parse, TryParse leaves portNumber at 0, so "host:abc" gives
            // port 0 rather than failing.
            int portNumber = 0;
            int.TryParse(port, out portNumber);

            return new NetworkDeviceEndPoint(address, portNumber);
        }
        #endregion

        #region Method - HandleChildFormClose
        /// <summary>
        /// Base handling runs first, then the closed dialog is released according to which field
        /// holds it.
        /// </summary>
        protected override void HandleChildFormClose(object sender, FormClosedEventArgs e)
        {
            string fcn = "::HandleChildFormClose";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            base.HandleChildFormClose(sender, e);

            if (sender == null)
            {
                return;
            }

            // Closing the tools dialog turns off pan and tilt drive current and health monitoring,
            // but only on Moxa controllers that report NotConnected. With no device manager, only
            // the selected device is handled.
            if (sender == ToolsDialog)
            {
                if (DeviceManager != null)
                {
                    // Each device in the manager's list is checked, not only the selected one.
                    foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                    {
                        disableDriveCurrentMonitor(device);
                        disableDriveHealthMonitor(device);
                    }
                }
                else if (SelectedTelvotecDevice != null)
                {
                    disableDriveCurrentMonitor(SelectedTelvotecDevice);
                    disableDriveHealthMonitor(SelectedTelvotecDevice);
                }

                // The field is cleared so the next ShowToolsDialog call creates a new dialog
                // instead of bringing a dead one to front.
                ToolsDialog.Dispose();
                ToolsDialog = null;
            }
            else if (sender == TelvotecDeviceListManagerDialog ||
                sender == telvotecGroupsManagerDialog)
            {
                // these modal dialogs are disposed by their callers
                return;
            }
            else if (sender == StatusDialog)
            {
                // Disposed and nulled so ShowStatusDialog builds a fresh window next time.
                StatusDialog.Dispose();
                StatusDialog = null;
            }
            else if (sender == SystemStatusDialog)
            {
                SystemStatusDialog.Dispose();
                SystemStatusDialog = null;
            }
            else if (sender == CapAlertsDialog)
            {
                CapAlertsDialog.Dispose();
                CapAlertsDialog = null;
            }
            else if (sender == AutomationEventStatusDialog)
            {
                AutomationEventStatusDialog.Dispose();
                AutomationEventStatusDialog = null;
            }
        }
        #endregion

        #region Method - DeviceMenuStripMain_ToolStripItemVisibleChanged
        /// <summary>
        /// Saves the visibility of a tool strip toggled from the menu; the saved value is the
        /// item's Checked state, and each branch saves its own settings store at once.
        /// </summary>
        protected override void DeviceMenuStripMain_ToolStripItemVisibleChanged(object sender, EventArgs e)
        {
            string fcn = "::DeviceMenuStripMain_ToolStripItemVisibleChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // A direct cast throws on a non-ToolStripMenuItem sender, so the null check only
            // catches a null sender.
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            if (toolStripMenuItem == null)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className + fcn + ": " + "toolStripMenuItem == null");

                return;
            }

            bool visible = toolStripMenuItem.Checked;

            // Items are matched by their localized text, so any change to a resource string
            // silently moves that item into the unknown branch and its visibility is no longer
            // saved.
            if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Volume)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecVolumeToolStripVisible = visible;
                MeldeVo.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Remote)
            {
                // The Remote item's flag lives in the mass notification control settings, not in
                // the application settings.
                MassNotificationControls.Properties.Settings.Default.SettingMassNotifierToolStripAudioVisible = visible;
                MassNotificationControls.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Stream)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecAudioToolStripVisible = visible;
                MeldeVo.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Mic)
            {
                NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripVisible = visible;
                NAudioControls.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Device)
            {
                // The Device item's flag lives in the common control settings.
                CommonControls.Properties.Settings.Default.SettingToolStripDeviceVisible = visible;
                CommonControls.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.IoDevice)
            {
                IoDeviceControls.Properties.Settings.Default.SettingIoDeviceToolStripVisible = visible;
                IoDeviceControls.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.PanTilt)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripVisible = visible;
                MeldeVo.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Video)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripVisible = visible;
                MeldeVo.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.MaxaBeam)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripVisible = visible;
                MeldeVo.Properties.Settings.Default.Save();
            }
            else if (toolStripMenuItem.Text == CommonControls.StringResourceManager.Instance.Laser)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripVisible = visible;
                MeldeVo.Properties.Settings.Default.Save();
            }
            else
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className + fcn + ": " + "unknown toolStripMenuItem: " + toolStripMenuItem.Text);
            }
        }
        #endregion

        #region Section - Private Methods

        #region Method - initializeProperties
        /// <summary>
        /// Creates the timeout lock and the tools dialog delegates, and starts with no tools,
        /// status or system status window.
        /// </summary>
        private void initializeProperties()
        {
            string fcn = "::initializeProperties";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // The lock object must exist before any timeout event can arrive, so it is created
            // during construction.
            timeoutLock = new Object();

            // Each delegate targets a private handler that forwards to a virtual Handle method, so
            // subclasses change the behaviour by overriding those methods.
            EventHandlerAudioFileListChanged = new EventHandler(toolsDialog_AudioFileListChanged);
            EventHandlerPlayAudio = new EventHandler(toolsDialog_PlayAudio);
            EventHandlerSelectedAudioFileChanged = new EventHandler(toolsDialog_SelectedAudioFileChanged);

            ToolsDialog = null;
            StatusDialog = null;
            SystemStatusDialog = null;
        }
        #endregion

        #region Method - dispose
        /// <summary>
        /// Detaches and disposes the child windows this form keeps in fields, and the application
        /// data manager when this form is not a child form.
        /// </summary>
        private void dispose()
        {
            string fcn = "::dispose";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // The PlayAudio handler stays attached here. The dialog is disposed right after, and
            // this main form owns it.
            if (ToolsDialog != null)
            {
                ToolsDialog.AudioFileListChanged -= EventHandlerAudioFileListChanged;
                ToolsDialog.SelectedAudioFileChanged -= EventHandlerSelectedAudioFileChanged;
                ToolsDialog.Dispose();
                ToolsDialog = null;
            }

            // The connect toggle is removed with the same base class handler that ShowStatusDialog
            // added.
            if (StatusDialog != null)
            {
                StatusDialog.TelvotecConnectToggle -= EventHandlerDeviceManagerSelectedDeviceConnectToggle;
                StatusDialog.Dispose();
                StatusDialog = null;
            }

            if (SystemStatusDialog != null)
            {
                SystemStatusDialog.Dispose();
                SystemStatusDialog = null;
            }

            // A child-form instance leaves AppDataManager alone. Only the top-level form disposes
            // it.
            if (!ChildForm)
            {
                if (AppDataManager != null)
                {
                    AppDataManager.Dispose();
                    AppDataManager = null;
                }
            }

            // These two windows are closed before disposal; the other windows are disposed
            // directly.
            if (CapAlertsDialog != null)
            {
                CapAlertsDialog.Close();
                CapAlertsDialog.Dispose();
                CapAlertsDialog = null;
            }

            if (AutomationEventStatusDialog != null)
            {
                AutomationEventStatusDialog.Close();
                AutomationEventStatusDialog.Dispose();
                AutomationEventStatusDialog = null;
            }
        }
        #endregion

        #region Method - selectedTelvotecChanged
        /// <summary>
        /// Binds the selected device, or null, to the device user controls under the given control,
        /// skipping thumbnails.
        /// </summary>
        private void selectedTelvotecChanged(Control control, ITelvotecBase telvotec)
        {
            string fcn = "::selectedTelvotecChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            // Thumbnails stand for their own device and are never rebound to the selection.
            if (control is CommonControls.UserControls.DeviceThumbnail)
            {
                return;
            }

            // Device user controls are bound as a whole and their children are not walked.
            // Containers are searched recursively, including every ToolStripContainer panel and
            // both SplitContainer panels.
            if (control is CommonControls.UserControls.IDeviceUserControl)
            {
                initializeDeviceUserControl(control as CommonControls.UserControls.IDeviceUserControl, telvotec);
            }
            else if (control is TabControl)
            {
                TabControl tabControl = control as TabControl;
                // Each tab page's children are walked, not only the visible page, so hidden tabs
                // are bound too.
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    foreach (Control c in tabPage.Controls)
                    {
                        selectedTelvotecChanged(c, telvotec);
                    }
                }
            }
            else if (control is ToolStripContainer)
            {
                ToolStripContainer container = control as ToolStripContainer;
                foreach (Control c in container.ContentPanel.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
                foreach (Control c in container.BottomToolStripPanel.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
                foreach (Control c in container.LeftToolStripPanel.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
                foreach (Control c in container.RightToolStripPanel.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
                foreach (Control c in container.TopToolStripPanel.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
            }
            else if (control is SplitContainer)
            {
                SplitContainer splitContainer = control as SplitContainer;
                foreach (Control c in splitContainer.Panel1.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
                foreach (Control c in splitContainer.Panel2.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
            }
            else
            {
                // Any other control, such as a panel or group box, is searched through its
                // Controls collection; a control with no children ends the recursion.
                foreach (Control c in control.Controls)
                {
                    selectedTelvotecChanged(c, telvotec);
                }
            }
        }
        #endregion

        #region Method - selectedAudioDevicesChanged
        /// <summary>
        /// Rebinds audio panels after a routing change: streamer panels take the routed streamer,
        /// while volume and other device panels either follow the routed device or fall back to the
        /// per-device binding from selectedTelvotecChanged.
        /// </summary>
        private void selectedAudioDevicesChanged(Control control, IAudioStreamerDevice streamerDevice, IRemoteAudioPlayer remotePlayer)
        {
            string fcn = "::selectedAudioDevicesChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            if (control is CommonControls.UserControls.DeviceThumbnail)
            {
                return;
            }

            if (control == MainMenuStrip)
            {
                return;
            }

            if (control == MainToolStrip)
            {
                return;
            }

            // Remote player panels are skipped in this walk, and so are thumbnails and the main
            // menu and tool strips.
            if (control is NAudioControls.UserControls.IRemotePlayerUserControl)
            {
                return;
            }

            // Streamer panels take the routed value directly; in unicast this is the selected
            // device's own streamer.
            if (control is AudioStreamerControls.UserControls.IAudioStreamerUserControl)
            {
                ((AudioStreamerControls.UserControls.IAudioStreamerUserControl)control).AudioStreamer = streamerDevice;
            }
            else if (control is NAudioControls.UserControls.IVolumeDeviceUserControl)
            {
                // When the routed streamer differs from the selected device's own streamer, as in
                // group routing, the panel binds to the routed device. Otherwise it is rebound
                // through the normal per-device path.
                if (SelectedTelvotecAudioStreamer == null || 
                    !SelectedTelvotecAudioStreamer.Equals(streamerDevice))
                {
                    ((NAudioControls.UserControls.IVolumeDeviceUserControl)control).VolumeDevice = streamerDevice as IVolumeDevice;
                }
                else
                {
                    // When the routed streamer is the device's own, as in unicast, the panel is
                    // rebound through selectedTelvotecChanged and so through
                    // initializeDeviceUserControl.
                    selectedTelvotecChanged(control, SelectedTelvotec);
                }
            }
            else if (control is CommonControls.UserControls.IDeviceUserControl)
            {
                if (SelectedTelvotecAudioStreamer == null || 
                    !SelectedTelvotecAudioStreamer.Equals(streamerDevice))
                {
                    // A TELVOTEC_IO device or a device without its own streamer keeps its device
                    // binding. A device that has a streamer which is not the routed one is
                    // unbound, so the panel does not control the wrong streamer.
                    if (streamerDevice == null && SelectedTelvotec != null)
                    {
                        if (SelectedTelvotec.TelvotecType == TelvotecDeviceTypes.TELVOTEC_IO)
                        {
                            selectedTelvotecChanged(control, SelectedTelvotec);
                        }
                        else if (SelectedTelvotecAudioStreamer == null)
                        {
                            selectedTelvotecChanged(control, SelectedTelvotec);
                        }
                        else
                        {
                            selectedTelvotecChanged(control, null);
                        }
                    }
                    else
                    {
                        // Reached when a routed streamer exists but is not the device's own, or
                        // when nothing is selected; both leave the panel without a device.
                        selectedTelvotecChanged(control, null);
                    }
                }
                else
                {
                    // The routed streamer is the device's own, so the usual per-device binding
                    // applies.
                    selectedTelvotecChanged(control, SelectedTelvotec);
                }
            }
            else if (control is TabControl)
            {
                TabControl tabControl = control as TabControl;
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    foreach (Control c in tabPage.Controls)
                    {
                        selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                    }
                }
            }
            else if (control is ToolStripContainer)
            {
                ToolStripContainer container = control as ToolStripContainer;
                foreach (Control c in container.ContentPanel.Controls)
                {
                    selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                }
                foreach (Control c in container.BottomToolStripPanel.Controls)
                {
                    selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                }
                foreach (Control c in container.LeftToolStripPanel.Controls)
                {
                    selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                }
                foreach (Control c in container.RightToolStripPanel.Controls)
                {
                    selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                }
                foreach (Control c in container.TopToolStripPanel.Controls)
                {
                    selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                }
            }
            else
            {
                // SplitContainer has no branch here, but its two panels are its child controls, so
                // this loop still reaches their contents.
                foreach (Control c in control.Controls)
                {
                    selectedAudioDevicesChanged(c, streamerDevice, remotePlayer);
                }
            }
        }
        #endregion

        #region Method - selectedBarionetChanged
        /// <summary>
        /// Gives each discrete I/O panel under the control the routing-aware I/O device, using the
        /// same skips and container walk as selectedAudioDevicesChanged.
        /// </summary>
        private void selectedBarionetChanged(Control control, IDiscreteIoDevice barionet)
        {
            string fcn = "::selectedBarionetChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            if (control is CommonControls.UserControls.DeviceThumbnail)
            {
                return;
            }

            if (control == MainMenuStrip)
            {
                return;
            }

            if (control == MainToolStrip)
            {
                return;
            }

            if (control is NAudioControls.UserControls.IRemotePlayerUserControl)
            {
                return;
            }

            if (control is IoDeviceControls.UserControls.IDiscreteIoDeviceUserControl)
            {
                ((IoDeviceControls.UserControls.IDiscreteIoDeviceUserControl)control).Barionet = barionet;
            }
            else if (control is TabControl)
            {
                TabControl tabControl = control as TabControl;
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    foreach (Control c in tabPage.Controls)
                    {
                        selectedBarionetChanged(c, barionet);
                    }
                }
            }
            else if (control is ToolStripContainer)
            {
                ToolStripContainer container = control as ToolStripContainer;
                foreach (Control c in container.ContentPanel.Controls)
                {
                    selectedBarionetChanged(c, barionet);
                }
                foreach (Control c in container.BottomToolStripPanel.Controls)
                {
                    selectedBarionetChanged(c, barionet);
                }
                foreach (Control c in container.LeftToolStripPanel.Controls)
                {
                    selectedBarionetChanged(c, barionet);
                }
                foreach (Control c in container.RightToolStripPanel.Controls)
                {
                    selectedBarionetChanged(c, barionet);
                }
                foreach (Control c in container.TopToolStripPanel.Controls)
                {
                    selectedBarionetChanged(c, barionet);
                }
            }
            else
            {
                foreach (Control c in control.Controls)
                {
                    selectedBarionetChanged(c, barionet);
                }
            }
        }
        #endregion

        #region Method - initializeDeviceUserControl
        /// <summary>
        /// Assigns the matching part of the device to each interface the control implements; with a
        /// null device, or one that is not an ITelvotecDevice, most parts become null.
        /// </summary>
        private void initializeDeviceUserControl(CommonControls.UserControls.IDeviceUserControl control, ITelvotecBase telvotec)
        {
            string fcn = "::initializeDeviceUserControl";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            bool initialized = false;

            // Every matching interface is assigned, not just the first, so a control that
            // implements several interfaces gets each of them. A null device always unbinds.
            initialized = InitializeAudioStreamerUserControl(control, telvotec);

            // Null when the device is only an ITelvotecBase; most branches below then unbind their
            // part.
            ITelvotecDevice telvotecDevice = telvotec as ITelvotecDevice;

            if (control is AudioAmplifierControls.UserControls.IAudioAmplifierUserControl)
            {
                if (telvotecDevice != null)
                    ((AudioAmplifierControls.UserControls.IAudioAmplifierUserControl)control).AudioAmplifier = telvotecDevice.AudioAmplifier;
                else
                    ((AudioAmplifierControls.UserControls.IAudioAmplifierUserControl)control).AudioAmplifier = null;
                initialized = true;
            }

            if (control is CameraControllerControls.UserControls.ICameraControllerUserControl)
            {
                if (telvotecDevice != null)
                    ((CameraControllerControls.UserControls.ICameraControllerUserControl)control).CameraController = telvotecDevice.CameraController;
                else
                    ((CameraControllerControls.UserControls.ICameraControllerUserControl)control).CameraController = null;
                initialized = true;
            }

            if (control is PanTiltControls.UserControls.IPanTiltUserControl)
            {
                if (telvotecDevice != null)
                    ((PanTiltControls.UserControls.IPanTiltUserControl)control).PanTilt = telvotecDevice.PanTiltController;
                else
                    ((PanTiltControls.UserControls.IPanTiltUserControl)control).PanTilt = null;
                initialized = true;
            }

            if (control is RouterControls.UserControls.IRouterUserControl)
            {
                if (telvotecDevice != null)
                    ((RouterControls.UserControls.IRouterUserControl)control).Router = telvotecDevice.Router;
                else
                    ((RouterControls.UserControls.IRouterUserControl)control).Router = null;
                initialized = true;
            }

            if (control is IVideoStreamerUserControl)
            {
                if (telvotecDevice != null)
                    ((IVideoStreamerUserControl)control).VideoStreamer = telvotecDevice.VideoStreamer;
                else
                    ((IVideoStreamerUserControl)control).VideoStreamer = null;
                initialized = true;
            }

            if (control is IVideoPanelUserControl)
            {
                // Video panels take the same VideoStreamer object as video streamer controls.
                if (telvotecDevice != null)
                    ((IVideoPanelUserControl)control).VideoPanel = telvotecDevice.VideoStreamer;
                else
                    ((IVideoPanelUserControl)control).VideoPanel = null;
                initialized = true;
            }

            if (control is IoDeviceControls.UserControls.ISerialPortServerUserControl)
            {
                if (telvotecDevice != null)
                {
                    ((IoDeviceControls.UserControls.ISerialPortServerUserControl)control).SerialPortServer = telvotecDevice.SerialPortServer;
                }
                else
                {
                    // A device that is ITelvotecIoDevice but not ITelvotecDevice still supplies
                    // its serial port server here.
                    ISerialPortServerDevice serialPortServer = null;
                    ITelvotecIoDevice ioDevice = telvotec as ITelvotecIoDevice;
                    if (ioDevice != null)
                    {
                        serialPortServer = ioDevice.SerialPortServer;
                    }
                    ((IoDeviceControls.UserControls.ISerialPortServerUserControl)control).SerialPortServer = serialPortServer;
                }
                initialized = true;
            }

            if (control is SpotlightControls.UserControls.IMaxaBeamUserControl)
            {
                if (telvotecDevice != null)
                    ((SpotlightControls.UserControls.IMaxaBeamUserControl)control).MaxaBeam = telvotecDevice.Spotlight;
                else
                    ((SpotlightControls.UserControls.IMaxaBeamUserControl)control).MaxaBeam = null;
                initialized = true;
            }

            if (control is SpotlightControls.UserControls.ILaserUserControl)
            {
                if (telvotecDevice != null)
                    ((SpotlightControls.UserControls.ILaserUserControl)control).Laser = telvotecDevice.Laser as ILaserDevice;
                else
                    ((SpotlightControls.UserControls.ILaserUserControl)control).Laser = null;
                initialized = true;
            }

            // Spotlight controls that are also MaxaBeam or laser controls were set above. They are
            // excluded here so the generic spotlight setter does not overwrite those bindings.
            if (control is SpotlightControls.UserControls.ISpotlightUserControl &&
                !(control is SpotlightControls.UserControls.IMaxaBeamUserControl) &&
                !(control is SpotlightControls.UserControls.ILaserUserControl))
            {
                if (telvotecDevice != null)
                    ((SpotlightControls.UserControls.ISpotlightUserControl)control).Spotlight = telvotecDevice.Spotlight;
                else
                    ((SpotlightControls.UserControls.ISpotlightUserControl)control).Spotlight = null;
                initialized = true;
            }

            if (control is IMassNotificationUserControl)
            {
                IMassNotificationDevice massNotifier = null;
                // The mass notifier comes only from a device that is both ITelvotecDevice and
                // ITelvotecMnsDevice; any other device leaves the control unbound.
                ITelvotecMnsDevice mnsDevice = telvotecDevice as ITelvotecMnsDevice;
                if (mnsDevice != null)
                {
                    massNotifier = mnsDevice.MassNotifier;
                }
                ((IMassNotificationUserControl)control).MassNotifier = massNotifier;
                initialized = true;
            }

            // IBarionetUserControl is tested before the more general discrete I/O interface, so a
            // Barionet control takes that branch.
            if (control is IoDeviceControls.UserControls.IBarionetUserControl)
            {
                IBarionetIoDevice barionet = null;
                ITelvotecIoDevice ioDevice = telvotec as ITelvotecIoDevice;
                if (ioDevice != null)
                {
                    barionet = ioDevice.IoDevice;
                }
                ((IoDeviceControls.UserControls.IBarionetUserControl)control).Barionet = barionet;
                initialized = true;
            }
            else if (control is IoDeviceControls.UserControls.IDiscreteIoDeviceUserControl)
            {
                IDiscreteIoDevice discreteIoDevice = null;
                ITelvotecIoDevice ioDevice = telvotec as ITelvotecIoDevice;
                if (ioDevice != null)
                {
                    discreteIoDevice = ioDevice.IoDevice;
                }
                ((IoDeviceControls.UserControls.IDiscreteIoDeviceUserControl)control).Barionet = discreteIoDevice;
                initialized = true;
            }

            // Telvotec panels receive the whole device object, whatever its concrete type.
            if (control is MeldeVo.UserControls.ITelvotecUserControl)
            {
                ((MeldeVo.UserControls.ITelvotecUserControl)control).Telvotec = telvotec;
                initialized = true;
            }

            // The volume control is bound only when the device itself is an IVolumeDevice.
            // Otherwise the control keeps its current binding and does not count as initialized.
            if (control is NAudioControls.UserControls.IVolumeDeviceUserControl)
            {
                if (telvotec is IVolumeDevice)
                {
                    ((NAudioControls.UserControls.IVolumeDeviceUserControl)control).VolumeDevice = telvotec as IVolumeDevice;
                    initialized = true;
                }
            }

            // The fallbacks run only when no interface matched: generic I/O controls get the I/O
            // part, and any other control gets the whole device.
            if (!initialized)
            {
                // Example: a control that implements only IIoDeviceUserControl matches nothing
                // above, so it gets the I/O part of an ITelvotecIoDevice, or null.
                if (control is IoDeviceControls.UserControls.IIoDeviceUserControl)
                {
                    IIoDevice ioDevice = null;
                    ITelvotecIoDevice telvotecIoDevice = telvotec as ITelvotecIoDevice;
                    if (telvotecIoDevice != null)
                    {
                        ioDevice = telvotecIoDevice.IoDevice;
                    }
                    ((IoDeviceControls.UserControls.IIoDeviceUserControl)control).IoDevice = ioDevice;
                }
                else if (control != null)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        4,
                        className + fcn + ": " + "unknown NetworkDeviceUserControl");

                    // The device is assigned through its INetworkDevice view; a null device
                    // unbinds the control.
                    INetworkDevice device = null;
                    if (telvotec != null)
                    {
                        device = telvotec;
                    }
                    control.Device = device;
                }
                else
                {
                    // Reached only when the control itself is null.
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        4,
                        className + fcn + ": " + "unknown IDeviceUserControl");
                }
            }
        }
        #endregion

        #region Method - Tools Dialog Event Handlers
        /// <summary>
        /// These three handlers forward tools dialog events to the virtual hooks; the two file
        /// events drop the sender and event arguments.
        /// </summary>
        private void toolsDialog_AudioFileListChanged(object sender, EventArgs e)
        {
            string fcn = "::toolsDialog_AudioFileListChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            HandleAudioFileListChanged();
        }

        private void toolsDialog_PlayAudio(object sender, EventArgs e)
        {
            string fcn = "::toolsDialog_PlayAudio";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            HandlePlayAudio(sender, e);
        }

        private void toolsDialog_SelectedAudioFileChanged(object sender, EventArgs e)
        {
            string fcn = "::toolsDialog_SelectedAudioFileChanged";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            HandleSelectedAudioFileChanged();
        }
        #endregion

        #region Method - disableDriveCurrentMonitor
        /// <summary>
        /// Turns off pan and tilt drive current monitoring on a MoxaDevice that reports
        /// NotConnected, found either as the pan-tilt controller of an ITelvotecDevice or as the
        /// device itself.
        /// </summary>
        private void disableDriveCurrentMonitor(ICommunicationsDevice device)
        {
            string fcn = "::disableDriveCurrentMonitor";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            MoxaDevice moxaDevice = null;

            if (device is ITelvotecDevice)
            {
                ITelvotecDevice telvotecDevice = device as ITelvotecDevice;
                if (!telvotecDevice.HasPanTilt)
                {
                    return;
                }
                // A device without pan-tilt has no drive monitors to turn off.
                moxaDevice = telvotecDevice.PanTiltController as MoxaDevice;
            }
            else
            {
                moxaDevice = device as MoxaDevice;
            }

            // A controller that is not a MoxaDevice, or that does not report NotConnected, is left
            // unchanged.
            if (moxaDevice != null && moxaDevice.NotConnected)
            {
                moxaDevice.MonitorPanDriveCurrent = false;
                moxaDevice.MonitorTiltDriveCurrent = false;
            }
        }
        #endregion

        #region Method - disableDriveHealthMonitor
        /// <summary>
        /// Same pattern as disableDriveCurrentMonitor, applied to the pan and tilt drive health
        /// monitors.
        /// </summary>
        private void disableDriveHealthMonitor(ICommunicationsDevice device)
        {
            string fcn = "::disableDriveHealthMonitor";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + fcn);

            MoxaDevice moxaDevice = null;

            // This check uses the concrete TelvotecRxDevice type, while the current monitor uses
            // ITelvotecDevice. Other Telvotec devices are only handled here if they are themselves
            // MoxaDevice.
            if (device is TelvotecRxDevice)
            {
                TelvotecRxDevice telvotecDevice = device as TelvotecRxDevice;
                if (!telvotecDevice.HasPanTilt)
                {
                    return;
                }
                moxaDevice = telvotecDevice.PanTiltController as MoxaDevice;
            }
            else
            {
                moxaDevice = device as MoxaDevice;
            }

            // Only controllers reporting NotConnected are changed; any other MoxaDevice keeps its
            // health monitoring.
            if (moxaDevice != null && moxaDevice.NotConnected)
            {
                moxaDevice.MonitorPanDriveHealth = false;
                moxaDevice.MonitorTiltDriveHealth = false;
            }
        }
        #endregion

        #endregion
    }
}
