/*
 * Shows a MikroTik router's system resources in a status grid with two label/value pairs per row,
 * and adds reset, LTE and GPS buttons on top of the DeviceUserControlStatus base. Each status
 * field is an enum value: InitializeDataGridView turns the enum names into labelled rows, and the
 * typed properties read and write cells using those same values. HandleDevicePropertyChanged is
 * the update path. It either tears down the connected-only UI or copies SystemResourcePrintFields
 * into the properties, and for version 6.1 and later it appends a Build Time row once. The LTE and
 * GPS dialogs are single modeless instances held in fields; they are repointed on device change
 * and disposed on disconnect or disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonControls;
using CommonControls.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using RouterControls.Forms;

namespace RouterControls.UserControls
{
	/// <summary>
	/// This control provides the functionality to display MikroTik router device status information.
    /// </summary>
    [ComVisible(false)]
	[DefaultEvent("DeviceReset")]
	public partial class RouterUserControlStatus : DeviceUserControlStatus, IRouterUserControl
	{
#region Fields

		/// <summary>
		/// Prefix for the method names passed to the trace call at the start of each method below.
		/// </summary>
		private const string className = "RouterUserControlStatus";

		/// <summary>
		/// True once the Build Time row has been appended to the grid. It is cleared on device
		/// change and when the device goes offline, so initializeRouterOs61StatusFields adds the
		/// row again on the next qualifying update.
		/// </summary>
		private bool routerOs61StatusFieldsInitialized;
		/// <summary>
		/// The single LTE status dialog, or null. buttonLte_Click creates it and it stays alive
		/// while open, so another click only brings it to front. It is disposed by dispose() or
		/// when the device goes offline.
		/// </summary>
		private RouterDeviceDialogLteStatus lteStatus;
		/// <summary>
		/// Same lifecycle as lteStatus, for the GPS dialog opened by buttonGps_Click.
		/// </summary>
		private RouterDeviceDialogGpsStatus gpsStatus;

		/// <summary>
		/// Fields added only when the reported version is 6.1 or later. The numbering continues
		/// after the last RouterStatusFieldType value, so both enums share one index range.
		/// </summary>
		private enum RouterOs61StatusFieldType
		{
			/// <summary>
			/// Value 20 follows the ten rows (0 through 9) built from RouterStatusFieldType.
			/// initializeRouterOs61StatusFields adds it as row 10, in the left label cell, because
			/// it is the first (even) name of this enum.
			/// </summary>
			Build_Time = 20,
		}

		/// <summary>
		/// Fields of the base grid. Values must stay consecutive from 0, because
		/// InitializeDataGridView pairs names by their position in Enum.GetNames, which orders by
		/// value. Even positions open a new row in cell 0; odd positions fill cell 2 of that row.
		/// </summary>
		private enum RouterStatusFieldType
		{
			/// <summary>
			/// Connection_Status (0) and IP_Address (1) share row 0; Port (2) and MAC_Address (3)
			/// share row 1.
			/// </summary>
			Connection_Status = 0,
			IP_Address = 1,
			Port = 2,
			MAC_Address = 3,
			Version = 4,
			Up_Time = 5,
			Free_Memory = 6,
			Total_Memory = 7,
			CPU = 8,
			CPU_Count = 9,
			CPU_Frequency = 10,
			CPU_Load = 11,
			Free_HDD_Space = 12,
			Total_HDD_Space = 13,
			Write_Sect_Since_Reboot = 14,
			Write_Sect_Total = 15,
			Bad_Blocks = 16,
			Architecture_Name = 17,
			Board_Name = 18,
			/// <summary>
			/// Platform (19) is the last odd value and completes row 9 beside Board_Name (18), so
			/// twenty values give exactly ten rows.
			/// </summary>
			Platform = 19,
		}

#endregion

#region Constructors and Destructor

        /// <summary>
        /// Order matters: InitializeComponent creates the buttons and columns that the later lines
        /// touch.
        /// </summary>
        public RouterUserControlStatus()
        {
            const string MethodName = className + "::RouterUserControlStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			//******************************************************************

			InitializeComponent();
			// The link text set here is replaced by the assignment at the end of this constructor,
			// which runs later.
			initializeLocale();

            WebPageEnabled = true;
            WebPagePort = 801;
			// No Build Time row exists yet, so the first 6.1-or-later update will append it.
			routerOs61StatusFieldsInitialized = false;

			// The LTE and GPS buttons stay hidden until a connected router reports LteAvailable;
			// both follow that one flag.
			SetControlVisibleState(this.buttonLte, false);
			SetControlVisibleState(this.buttonGps, false);
			gpsStatus = null;
			lteStatus = null;
			// Runs after initializeLocale, so this is the link text the control starts with.
			LinkLabelWebPage.Text = StringResourceManager.Instance.OpenConfigurationWebPage;
        }

		/// <summary>
		/// Called from the designer's Dispose(bool) after base.Dispose, whatever the disposing flag
		/// is. It disposes any child dialog still held and clears the field, so later null checks
		/// see no dialog.
		/// </summary>
		private void dispose()
		{
			const string methodName = className + "::dispose(";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			if (gpsStatus != null)
			{
				gpsStatus.Dispose();
				gpsStatus = null;
			}

			if (lteStatus != null)
			{
				lteStatus.Dispose();
				lteStatus = null;
			}
		}

#endregion

#region Properties

		/// <summary>
		/// When this event has a subscriber, the reset button raises it instead of running the
		/// built-in confirm-and-reboot sequence. The sender is the Router and the event args are
		/// null. DefaultEvent makes this the event the designer wires on double-click.
		/// </summary>
		public event EventHandler DeviceReset;

        /// <summary>
        /// This property sets and gets the reference to the MikroTik router being connected.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MikroTikRouterDevice Router
		{
			// Explicit cast of the base Device: a null device stays null, and a device of another
			// type throws InvalidCastException.
			get
			{
                return (MikroTikRouterDevice)Device;
			}

			set
			{
                base.Device = value;
			}
		}

        /// <summary>
        /// This property gets the MAC address of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MacAddress
		{
			get
			{
				// Reads field 3, whose label InitializeDataGridView puts in cell 2 of row 1,
				// beside Port.
				return GetDataGridViewRowValue((int)RouterStatusFieldType.MAC_Address);
			}

			protected set
			{
				// ToString on a string returns the same string, and a null value throws
				// NullReferenceException here before reaching the grid.
				SetDataGridViewRowValue((int)RouterStatusFieldType.MAC_Address, value.ToString());
			}        
		}

        /// <summary>
        /// This property gets the software version of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Version
		{
			get
			{
				return GetDataGridViewRowValue((int)RouterStatusFieldType.Version);
			}

			protected set
			{
				// HandleDevicePropertyChanged passes the float version already formatted, for
				// example 6.43f becomes "6.43", using the current culture's decimal separator.
				SetDataGridViewRowValue((int)RouterStatusFieldType.Version, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the up time of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Uptime
		{
			get
			{
				return GetDataGridViewRowValue((int)RouterStatusFieldType.Up_Time);
			}

			private set
			{
				// The string is stored unchanged, while the numeric setters format their values
				// with ToString().
				SetDataGridViewRowValue((int)RouterStatusFieldType.Up_Time, value);
			}
		}

        /// <summary>
        /// This property gets the free memory count of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public long FreeMemory
		{
			get
			{
				// The cell is read as a double and the cast to long drops any fraction, for
				// example 12.9 becomes 12.
				return (long)GetDataGridViewRowDouble((int)RouterStatusFieldType.Free_Memory);
			}

			private set
			{
				// Written as the plain digits of the long; reading back goes through the double
				// helper above.
				SetDataGridViewRowValue((int)RouterStatusFieldType.Free_Memory, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the total memory count of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long TotalMemory
		{
			get
			{
				// Same double read and truncating cast as FreeMemory.
				return (long)GetDataGridViewRowDouble((int)RouterStatusFieldType.Total_Memory);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Total_Memory, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the CPU of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Cpu
		{
			get
			{
				return GetDataGridViewRowValue((int)RouterStatusFieldType.CPU);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.CPU, value);
			}
		}

        /// <summary>
        /// This property gets the CPU count of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CpuCount
		{
			get
			{
				// Field 9, the right pair of row 4, beside CPU (8).
				return GetDataGridViewRowInt((int)RouterStatusFieldType.CPU_Count);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.CPU_Count, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the CPU Frequency of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CpuFrequency
		{
			get
			{
				// Field 10 opens row 5 on the left; CPU_Load (11) fills the right pair.
				return GetDataGridViewRowInt((int)RouterStatusFieldType.CPU_Frequency);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.CPU_Frequency, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the CPU Load of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CpuLoad
		{
			get
			{
				return GetDataGridViewRowInt((int)RouterStatusFieldType.CPU_Load);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.CPU_Load, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the Free HDD Space of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long FreeHddSpace
		{
			get
			{
				// Same double read and truncating cast as FreeMemory; field 12 sits on the left of
				// row 6.
				return (long)GetDataGridViewRowDouble((int)RouterStatusFieldType.Free_HDD_Space);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Free_HDD_Space, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the Total HDD Space of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long TotalHddSpace
		{
			get
			{
				// Field 13, the right pair of row 6.
				return (long)GetDataGridViewRowDouble((int)RouterStatusFieldType.Total_HDD_Space);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Total_HDD_Space, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the Write Sect Since Reboot of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int WriteSectSinceReboot
		{
			get
			{
				// Field 14 is even, so it sits in the left pair of row 7, beside Write_Sect_Total
				// (15).
				return GetDataGridViewRowInt((int)RouterStatusFieldType.Write_Sect_Since_Reboot);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Write_Sect_Since_Reboot, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the Total Write Sect of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int WriteSectTotal
		{
			get
			{
				return GetDataGridViewRowInt((int)RouterStatusFieldType.Write_Sect_Total);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Write_Sect_Total, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the bad blocks continous writes of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BadBlocks
		{
			get
			{
				// Field 16 opens row 8; Architecture_Name (17) fills its right pair.
				return GetDataGridViewRowInt((int)RouterStatusFieldType.Bad_Blocks);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Bad_Blocks, value.ToString());
			}
		}

        /// <summary>
        /// This property gets the architecture name of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ArchitectureName
		{
			get
			{
				return GetDataGridViewRowValue((int)RouterStatusFieldType.Architecture_Name);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Architecture_Name, value);
			}
		}

        /// <summary>
        /// This property gets the board name of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string BoardName
		{
			get
			{
				// Field 18 opens row 9, the last row built from RouterStatusFieldType.
				return GetDataGridViewRowValue((int)RouterStatusFieldType.Board_Name);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Board_Name, value);
			}
		}

        /// <summary>
        /// This property gets the platform of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Platform
		{
			get
			{
				// Field 19, the right pair of row 9.
				return GetDataGridViewRowValue((int)RouterStatusFieldType.Platform);
			}

			private set
			{
				SetDataGridViewRowValue((int)RouterStatusFieldType.Platform, value);
			}
		}

        /// <summary>
        /// This property gets the build time of a MikroTik router.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string BuildTime
		{
			get
			{
				// Row 10 exists only after initializeRouterOs61StatusFields has run for a router
				// reporting version 6.1 or later.
				return GetDataGridViewRowValue((int)RouterOs61StatusFieldType.Build_Time);
			}

			private set
			{
				// Must be set after initializeRouterOs61StatusFields, as
				// HandleDevicePropertyChanged does, so that the row already exists.
				SetDataGridViewRowValue((int)RouterOs61StatusFieldType.Build_Time, value.ToString());
			}
		}

#endregion

#region Methods
		/// <summary>
		/// Runs when another device is assigned. Open dialogs are pointed at the new Router and the
		/// Build Time flag is cleared before the base handling runs.
		/// </summary>
		protected override void HandleDeviceChanged()
		{
			const string methodName = className + "::HandleDeviceChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			// Child dialogs will be lost if reconnected since they operate on an old device reference.
			if (gpsStatus != null)
			{
				// Keeps an open dialog alive and showing the new device instead of closing it.
				gpsStatus.Router = this.Router;
			}

			if (lteStatus != null)
			{
				lteStatus.Router = this.Router;
			}

			routerOs61StatusFieldsInitialized = false; // allow reinitialization

            base.HandleDeviceChanged();
		}

		/// <summary>
		/// Main update path, run after the base has handled each device property change. A missing
		/// router, a missing or hidden parent, and any connection state other than Connected all
		/// count as offline.
		/// </summary>
		protected override void HandleDevicePropertyChanged(string propertyName)
        {
             const string methodName = className + "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            //******************************************************************

            base.HandleDevicePropertyChanged(propertyName);

			//******************************************************************

			if ((Router == null) || (Parent == null) || (!Parent.Visible) || (Router.ConnectionState != ConnectionStateType.Connected))
			{
              // Offline: reset is disabled, LTE and GPS are hidden, and the dialogs are closed and
              // disposed, so the buttons build fresh ones next time.
              SetControlEnableState(this.buttonDeviceReset, false);
              routerOs61StatusFieldsInitialized = false; // allow reinitialization
				SetControlVisibleState(this.buttonLte, false);
				SetControlVisibleState(this.buttonGps, false);

				if (gpsStatus != null)
				{
					// Close raises FormClosed, reaching the EventHandlerChildFormClosed handler
					// attached at creation, before the form is disposed.
					gpsStatus.Close();
					gpsStatus.Dispose();
					gpsStatus = null;
				}

				if (lteStatus != null)
				{
					lteStatus.Close();
					lteStatus.Dispose();
					lteStatus = null;
				}

				return; // *** EARLY RETURN ***
			}

            // Reset stays enabled even when the resource record below is still null.
            SetControlEnableState(this.buttonDeviceReset, true);

            // While this is null the early return leaves every grid value as it was.
            SystemResourcePrintFieldsType status = Router.SystemResourcePrintFields;
            if (status == null)
            {
                return; // *** EARLY RETURN ***
            }

            // The MAC address comes from the device object; every other value comes from the
            // resource record.
            MacAddress = Router.MacAddress;
            Uptime = status.Uptime;
            Version = status.Version.ToString();
            FreeMemory = status.FreeMemory;
            TotalMemory = status.TotalMemory;
            Cpu = status.Cpu;
            CpuCount = status.CpuCount;
            CpuFrequency = status.CpuFrequency;
            CpuLoad = status.CpuLoad;
            FreeHddSpace = status.FreeHddSpace;
            TotalHddSpace = status.TotalHddSpace;
            WriteSectSinceReboot = status.WriteSectSinceReboot;
            WriteSectTotal = status.WriteSectTotal;
            BadBlocks = status.BadBlocks;
            ArchitectureName = status.ArchitectureName;
            BoardName = status.BoardName;
            Platform = status.Platform;
            
            // Float comparison: 6.43 and 6.1 pass, while 6.0 and 5.26 do not.
            if (status.Version >= 6.1f)
            {
                // Appends row 10 only the first time; the flag turns later updates into a no-op
                // until it is cleared.
                initializeRouterOs61StatusFields();
                BuildTime = status.BuildTime;
            }

			// GPS visibility also follows LteAvailable; there is no separate GPS check here.
			SetControlVisibleState(this.buttonLte, Router.LteAvailable);
			SetControlVisibleState(this.buttonGps, Router.LteAvailable);

            // Refits column widths after the new values may have changed text lengths.
            DataGridViewMain.AutoResizeColumns();
        }

        /// <summary>
        /// Builds the connected layout: four columns and one row per two RouterStatusFieldType
        /// names. Columns 2 and 3 must exist before rows are added, because each new row is given
        /// four cell values.
        /// </summary>
        protected override void InitializeDataGridView()
        {
            const string methodName = className + "::InitializeDataGridView";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            //******************************************************************

            if (!DataGridViewMain.Columns.Contains(Column3))
            {
                // The Contains guard stops repeated calls from adding the column twice;
                // DisplayIndex places it after the first two columns.
                DataGridViewMain.Columns.Add(Column3);
                DataGridViewMain.Columns[2].DisplayIndex = 2;
            }

            if (!DataGridViewMain.Columns.Contains(Column4))
            {
                DataGridViewMain.Columns.Add(Column4);
                DataGridViewMain.Columns[3].DisplayIndex = 3;
            }
			//---------------------------------------------------------

			DataGridViewMain.Rows.Clear();

			// Clearing the rows just before this also removes any Build Time row, since Build_Time
			// is not in this enum.
			string[] rowFields = Enum.GetNames(typeof(RouterStatusFieldType));
			for (int i = 0; i < rowFields.Length; i++)
			{
				// Even position: start a new row with the localized label in cell 0 and empty
				// value cells.
				if ((i % 2) == 0)
				{
					string text = rowFields[i].ToString();

					switch (text)
					{
						// Each even name has a case here; a name with no case would be shown as
						// its raw enum name.
						case "Connection_Status": text = StringResourceManager.Instance.ConnectionStatus;
							break;
						case "Port": text = StringResourceManager.Instance.Port;
							break;
						case "Version": text = StringResourceManager.Instance.Version;
							break;
						case "Free_Memory": text = StringResourceManager.Instance.FreeMemory;
							break;
						case "CPU": text = StringResourceManager.Instance.Cpu;
							break;
						case "CPU_Frequency": text = StringResourceManager.Instance.CpuFrequency;
							break;
						case "Free_HDD_Space": text = StringResourceManager.Instance.FreeHDDSpace;
							break;
						case "Write_Sect_Since_Reboot":  text = StringResourceManager.Instance.WriteSectSinceReboot;
							break;
						case "Bad_Blocks": text = StringResourceManager.Instance.BadBlocks;
							break;
						case "Board_Name": text = StringResourceManager.Instance.BoardName;
							break;
					}

					DataGridViewMain.Rows.Add(new[] { text, string.Empty, string.Empty, string.Empty });
				}
				else
				{
					// Odd position: put the localized label in cell 2 of the row just added. For
					// example, i = 3 (MAC_Address) lands in row 1 beside Port.
					string unit = rowFields[i].ToString();

					switch (unit)
					{
						case "IP_Address":
							unit = StringResourceManager.Instance.IpAddress; break;
						case "MAC_Address":
							unit = StringResourceManager.Instance.MACAddress; break;
						case "Up_Time":
							unit = StringResourceManager.Instance.UpTime; break;
						case "Total_Memory":
							unit = StringResourceManager.Instance.TotalMemory; break;
						case "CPU_Count":
							unit = StringResourceManager.Instance.CpuCount; break;
						case "CPU_Load":
							unit = StringResourceManager.Instance.CpuLoad; break;
						case "Total_HDD_Space":
							unit = StringResourceManager.Instance.TotalHddSpace; break;
						case "Write_Sect_Total":
							unit = StringResourceManager.Instance.WriteSectTotal; break;
						case "Architecture_Name":
							unit = StringResourceManager.Instance.ArchitectureName; break;
						case "Platform":
							unit = StringResourceManager.Instance.Platform; break;
					}

					DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = unit;
				}
			}
          	// Resizes the grid height to the new count of ten rows.
          	AutoSizeDataGridViewHeight();
        }

        /// <summary>
        /// Switches the grid layout and the connect button whenever the base changes
        /// DataGridViewState.
        /// </summary>
        protected override void OnDataGridViewStateChanged()
        {
            const string methodName = className + "::OnDataGridViewStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            //******************************************************************

            switch (DataGridViewState)
            {
                // Back to the base layout: the extra columns are removed before
                // base.InitializeDataGridView rebuilds the rows.
                case DeviceUserControlDataGridView.DataGridViewStateType.Not_Connected:
                    // Remove columns
                    if (DataGridViewMain.Columns.Contains(Column3)) DataGridViewMain.Columns.Remove(Column3);
                    if (DataGridViewMain.Columns.Contains(Column4)) DataGridViewMain.Columns.Remove(Column4);

					// While a connection attempt is still in progress the button reads Disconnect;
					// otherwise it reads Connect.
					if (Device.ConnectionState == ConnectionStateType.Connecting)
						SetControlText(this.ButtonConnect, StringResourceManager.Instance.Disconnect);
					else
						SetControlText(this.ButtonConnect, StringResourceManager.Instance.Connect);

					SetControlEnableState(this.ButtonConnect, true);

                    // Calls the base version, not this override, so the four-column layout is not
                    // rebuilt.
                    base.InitializeDataGridView();
                    break;

                case DeviceUserControlDataGridView.DataGridViewStateType.Connected:
                    SetControlText(this.ButtonConnect, StringResourceManager.Instance.Disconnect);
					SetControlEnableState(this.ButtonConnect, true);
                    // Calls this class's override, which adds columns 2 and 3 and the ten rows of
                    // paired fields.
                    InitializeDataGridView();
                    break;

                // Any other state disables the connect button and empties the grid.
                default:
                    SetControlEnableState(this.ButtonConnect, false);
                    DataGridViewMain.Rows.Clear();
					AutoSizeDataGridViewHeight();

                    break;
            }
        }

		/// <summary>
		/// Looks up the link text by resource key, with no format arguments.
		/// </summary>
		private void initializeLocale()
		{
			LinkLabelWebPage.Text = StringResourceManager.GetString("StringOpenMicrotikConfigurationWebPage", new object[0]);
		}

		/// <summary>
		/// Appends the version 6.1 rows to the end of the grid once per connection, using the same
		/// even/odd pairing as InitializeDataGridView. With the single Build_Time name only the
		/// even branch runs, adding one row whose right pair stays empty.
		/// </summary>
		private void initializeRouterOs61StatusFields()
		{
			const string methodName = className + "::initializeRouterOsVersion";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			if (routerOs61StatusFieldsInitialized)
			{
				return; // *** EARLY RETURN ***
			}

			string[] rowFields = Enum.GetNames(typeof(RouterOs61StatusFieldType));
			for (int i = 0; i < rowFields.Length; i++)
			{
				if ((i % 2) == 0)
				{
					string text = rowFields[i];

					if (text == "Build_Time")
					{
						text = StringResourceManager.Instance.BuildTime;
					}

					DataGridViewMain.Rows.Add(new[] { text, string.Empty, string.Empty, string.Empty });
				}
				else
				{
					// Odd names use their enum name with underscores turned into spaces as the
					// label, not a localized string.
					DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = rowFields[i].Replace('_', ' ');
				}
			}

			AutoSizeDataGridViewHeight();
			// The flag is set only after the rows are added, so an exception above leaves it
			// false.
			routerOs61StatusFieldsInitialized = true;
		}

		/// <summary>
		/// Fits column widths once the control has loaded.
		/// </summary>
		private void RouterUserControlStatus_Load(object sender, EventArgs e)
		{
			const string methodName = className + "::RouterUserControlStatus_Load";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			DataGridViewMain.AutoResizeColumns();
		}

		private void buttonDeviceReset_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonDeviceReset_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			if (DeviceReset != null)
			{
				// A subscriber takes over the reset completely; none of the confirmation or reboot
				// steps below run.
				DeviceReset(Router, null);
				return; // *** EARLY RETURN ***
			}

			string caption = "Device Reset";
			string message = "Are you sure you want to reset the " + Router.DeviceDescription + "?" + Environment.NewLine +
				"If you proceed you will not be able to communicate with the " + Router.DeviceDescription +
				" and all devices connected to it (e.g. Pan-Tilt, Audio Streamer, etc) until the reset is complete." + Environment.NewLine +
				"Do you wish to proceed?";
			MessageBoxIcon icon = MessageBoxIcon.Exclamation;
			MessageBoxButtons buttons = MessageBoxButtons.YesNo;

			// Any answer other than Yes cancels before Reboot is sent.
			if (ShowMessageDialog(message, caption, buttons, icon) != DialogResult.Yes)
			{
				return; // *** EARLY RETURN ***
			}

			// Reboot is sent first, and the 100 ms sleep then blocks the UI thread briefly under
			// the wait cursor.
			Router.Reboot();
			this.Cursor = Cursors.WaitCursor;
			Thread.Sleep(100);

			// The countdown length is the reset interval in milliseconds converted to whole
			// seconds. For example, 45000 becomes 45, and 1500 becomes 1 after truncation.
			DialogProgress progress = new DialogProgress("Waiting for " + Router.DeviceDescription + " to reset...", false, (int)(Router.DeviceResetTimerInterval / 1000d));
			SetChildFormStartPosition(progress);
			progress.TimerProgressStart();
			// Modal: this returns only when the progress dialog closes, after which the dialog is
			// disposed and the cursor is restored.
			progress.ShowDialog();
			progress.Dispose();
			progress = null;

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Opens the LTE dialog modelessly, or brings the existing one to front. The IsDisposed
		/// check catches a dialog the user has closed: a form shown with Show is disposed when it
		/// closes, so a new one is built.
		/// </summary>
		private void buttonLte_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonLte_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			if ((lteStatus == null) || lteStatus.IsDisposed)
			{
				lteStatus = new RouterDeviceDialogLteStatus();
				lteStatus.Font = this.Font;

				// Adds the dialog to the base's child list, guarded against adding it twice.
				if ((ChildFormList != null) && !ChildFormList.Contains(lteStatus))
				{
					ChildFormList.Add(lteStatus);
				}

				// Owner ties the dialog to the form containing this control; FindForm returns null
				// when the control is not on a form.
				lteStatus.Owner = this.FindForm();
				lteStatus.FormClosed += EventHandlerChildFormClosed;
				SetChildFormStartPosition(lteStatus);
				// Router is set before Show, so the dialog has a device when it first appears.
				lteStatus.Router = Router;
				lteStatus.Show();
			}
			else
			{
				lteStatus.BringToFront();
			}
		}

		/// <summary>
		/// Same create-or-bring-to-front pattern as buttonLte_Click, for the GPS dialog held in
		/// gpsStatus.
		/// </summary>
		private void buttonGps_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonGps_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
			//******************************************************************

			if ((gpsStatus == null) || gpsStatus.IsDisposed)
			{
				gpsStatus = new RouterDeviceDialogGpsStatus();
				gpsStatus.Font = this.Font;

				if ((ChildFormList != null) && !ChildFormList.Contains(gpsStatus))
				{
					ChildFormList.Add(gpsStatus);
				}

				gpsStatus.Owner = this.FindForm();
				gpsStatus.FormClosed += EventHandlerChildFormClosed;
				SetChildFormStartPosition(gpsStatus);
				gpsStatus.Router = Router;
				gpsStatus.Show();
			}
			else
			{
				gpsStatus.BringToFront();
			}
		}
#endregion

	}
}
