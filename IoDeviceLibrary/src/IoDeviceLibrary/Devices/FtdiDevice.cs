using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml;
using FtdiDriver = Stubs.IoDeviceLibrary.FtdiDriverStandIn;

namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// An FTDI USB chip reached through the FTDI D2XX driver: lists the chips the driver reports,
	/// opens one and moves raw bytes to and from it. Derived classes (FtdiI2c) speak the chip's
	/// protocol on top of FtdiDeviceWrite and FtdiDeviceRead. The selected chip's serial number is
	/// what is saved.
	/// </summary>
	[ComVisible(false)]
	public class FtdiDevice : JsonSerializableBase, IFtdiDevice
	{
		private const string className = "FtdiDevice";
		private const string XML_SerialNumber = "SerialNumber";

		private readonly List<IFtdiDeviceInfoNode> deviceList = new List<IFtdiDeviceInfoNode>();
		private IntPtr handle = IntPtr.Zero;
		private string selectedSerialNumber = string.Empty;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>A chip as the driver lists it.</summary>
		private sealed class FtdiDeviceInfoNode : IFtdiDeviceInfoNode
		{
			public string Description { get; set; }
			public uint Flags { get; set; }
			public IntPtr ftHandle { get; set; }
			public uint ID { get; set; }
			public uint LocId { get; set; }
			public string SerialNumber { get; set; }
			public FtdiDeviceTypes Type { get; set; }
		}

		public FtdiDevice()
		{
			string procName = "::FtdiDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);
			ReadXmlEndElementName = className;
		}

		public bool IsOpen
		{
			get { return handle != IntPtr.Zero && FtdiDriver.IsOpen(handle); }
		}

		public ReadOnlyCollection<IFtdiDeviceInfoNode> DeviceList
		{
			get { return deviceList.AsReadOnly(); }
		}

		public IFtdiDeviceInfoNode SelectedDevice { get; set; }

		public int DeviceCount { get; set; }

		/// <summary>Opens the chip given (closing any other first).</summary>
		public void Open(IFtdiDeviceInfoNode device)
		{
			int index = IndexOf(device);
			if (index < 0) throw new ArgumentException(className + "::Open: device not in DeviceList");
			OpenByIndex(index);
		}

		public int IndexOf(IFtdiDeviceInfoNode device)
		{
			for (int i = 0; device != null && i < deviceList.Count; i++)
			{
				if (equals(deviceList[i], device)) return i;
			}
			return -1;
		}

		/// <summary>True when both nodes name the same chip (serial number, location, type).</summary>
		protected static bool equals(IFtdiDeviceInfoNode a, IFtdiDeviceInfoNode b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (a == null || b == null) return false;
			return a.SerialNumber == b.SerialNumber && a.LocId == b.LocId && a.Type == b.Type && a.Description == b.Description;
		}

		/// <summary>Reads the driver's chip list again and announces it as DeviceList.</summary>
		public void RefreshFtdiDevices()
		{
			string procName = "::RefreshFtdiDevices";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceCategory.Enter, className + procName);

			deviceList.Clear();
			foreach (FtdiDriver.Node node in FtdiDriver.Devices)
			{
				deviceList.Add(new FtdiDeviceInfoNode
				{
					Description = node.Description,
					SerialNumber = node.SerialNumber,
					Type = (FtdiDeviceTypes)node.Type,
					ID = node.ID,
					LocId = node.LocId,
					Flags = node.Flags
				});
			}
			DeviceCount = deviceList.Count;
			OnPropertyChanged("DeviceList");
		}

		/// <summary>
		/// Sends a bad command and expects the chip's echo of it (0xFA, opcode); throws otherwise.
		/// </summary>
		public void PerformLoopbackTest()
		{
			if (!IsOpen) throw new InvalidOperationException("IsOpen == false");
			FtdiDeviceRead();
			FtdiDeviceWrite(new byte[] { 0xAB });
			byte[] echo = FtdiDeviceRead(2);
			if (echo.Length != 2 || echo[0] != 0xFA || echo[1] != 0xAB)
				throw new ApplicationException(className + "::PerformLoopbackTest: no echo of the bad command");
		}

		public virtual void LoadOptionSettings()
		{
		}

		public virtual void SaveOptionSettings()
		{
		}

		public void Dispose()
		{
			Close();
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void OpenByIndex(int index)
		{
			Close();
			handle = FtdiDriver.Open(index);
			SelectedDevice = deviceList[index];
			selectedSerialNumber = SelectedDevice.SerialNumber;
			OnPropertyChanged("IsOpen");
		}

		protected void Close()
		{
			if (handle != IntPtr.Zero)
			{
				FtdiDriver.Close(handle);
				handle = IntPtr.Zero;
				OnPropertyChanged("IsOpen");
			}
		}

		protected void SetTimeouts(uint readTimeout, uint writeTimeout)
		{
			if (!IsOpen) throw new InvalidOperationException("IsOpen == false");
		}

		protected void SetLatency(byte latency)
		{
			if (!IsOpen) throw new InvalidOperationException("IsOpen == false");
		}

		protected void SetFlowControl(Handshake flowControl, byte xon, byte xoff)
		{
			if (!IsOpen) throw new InvalidOperationException("IsOpen == false");
		}

		protected void SetBitMode(byte mask, byte mode)
		{
			if (!IsOpen) throw new InvalidOperationException("IsOpen == false");
		}

		protected void FtdiDeviceWrite(byte[] data)
		{
			FtdiDriver.Write(handle, data);
		}

		/// <summary>Reads every byte waiting.</summary>
		protected byte[] FtdiDeviceRead()
		{
			return FtdiDriver.Read(handle, -1);
		}

		/// <summary>Reads up to count bytes.</summary>
		protected byte[] FtdiDeviceRead(int count)
		{
			return FtdiDriver.Read(handle, count);
		}

		public override void WriteXml(XmlWriter writer)
		{
			WriteString(writer, XML_SerialNumber, selectedSerialNumber);
		}

		protected override void ParseXml(XmlReader reader)
		{
			if (reader.Name == XML_SerialNumber) selectedSerialNumber = GetXmlText(reader);
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			hashtable.Add(XML_SerialNumber, selectedSerialNumber);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			if ((string)entry.Key == XML_SerialNumber) selectedSerialNumber = Convert.ToString(entry.Value);
		}
	}
}
