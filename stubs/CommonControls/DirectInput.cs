// Stand-in for Microsoft.DirectX.DirectInput (the Managed DirectX joystick API, Windows only, no package).
// It enumerates no game controllers: Manager.GetDevices finds no joystick attached, and a Device
// created for an unknown instance reports an empty state. Only the members DirectInputDeviceManager calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass
    {
        All = 0,
        Device = 1,
        Pointer = 2,
        Keyboard = 3,
        GameControl = 4
    }

    public enum DeviceType
    {
        Device = 17,
        Mouse = 18,
        Keyboard = 19,
        Joystick = 20,
        Gamepad = 21,
        Driving = 22,
        Flight = 23,
        FirstPerson = 24
    }

    [Flags]
    public enum EnumDevicesFlags
    {
        AllDevices = 0,
        AttachedOnly = 1,
        ForceFeeback = 256,
        IncludeAliases = 65536,
        IncludePhantoms = 131072,
        IncludeHidden = 262144
    }

    [Flags]
    public enum CooperativeLevelFlags
    {
        Exclusive = 1,
        NonExclusive = 2,
        Foreground = 4,
        Background = 8,
        NoWindowsKey = 16
    }

    public enum ParameterHow
    {
        Device = 0,
        ByOffset = 1,
        ById = 2,
        ByUsage = 3
    }

    public enum DeviceDataFormat
    {
        Mouse,
        Keyboard,
        Joystick
    }

    public struct InputRange
    {
        public InputRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min;
        public int Max;
    }

    public struct DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
        public Guid ProductGuid { get; set; }
        public Guid FFDriverGuid { get; set; }
        public string InstanceName { get; set; }
        public string ProductName { get; set; }
        public DeviceType DeviceType { get; set; }
        public int DeviceSubType { get; set; }
        public short Usage { get; set; }
        public short UsagePage { get; set; }
    }

    public struct DeviceObjectInstance
    {
        public int ObjectId { get; set; }
        public string Name { get; set; }
    }

    public struct DeviceCaps
    {
        public int NumberAxes { get; set; }
        public int NumberButtons { get; set; }
        public int NumberPointOfViews { get; set; }
    }

    /// <summary>
    /// State of a joystick: axes, rotations, velocities, accelerations, forces, sliders, buttons
    /// and point-of-view hats.
    /// </summary>
    public struct JoystickState
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int Rx { get; set; }
        public int Ry { get; set; }
        public int Rz { get; set; }
        public int VX { get; set; }
        public int VY { get; set; }
        public int VZ { get; set; }
        public int VRx { get; set; }
        public int VRy { get; set; }
        public int VRz { get; set; }
        public int AX { get; set; }
        public int AY { get; set; }
        public int AZ { get; set; }
        public int ARx { get; set; }
        public int ARy { get; set; }
        public int ARz { get; set; }
        public int FX { get; set; }
        public int FY { get; set; }
        public int FZ { get; set; }
        public int FRx { get; set; }
        public int FRy { get; set; }
        public int FRz { get; set; }

        public byte[] GetButtons() { return new byte[128]; }
        public int[] GetSlider() { return new int[2]; }
        public int[] GetVSlider() { return new int[2]; }
        public int[] GetASlider() { return new int[2]; }
        public int[] GetFSlider() { return new int[2]; }
        public int[] GetPointOfView() { return new int[] { -1, -1, -1, -1 }; }
    }

    /// <summary>
    /// The devices Manager.GetDevices found.
    /// </summary>
    public class DeviceList : IEnumerable
    {
        private readonly List<DeviceInstance> devices = new List<DeviceInstance>();

        public int Count
        {
            get { return devices.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return devices.GetEnumerator();
        }
    }

    public static class Manager
    {
        /// <summary>
        /// No DirectInput here: no device of any class is attached.
        /// </summary>
        public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            return new DeviceList();
        }
    }

    public class DeviceProperties
    {
        private readonly Dictionary<int, InputRange> ranges = new Dictionary<int, InputRange>();
        private readonly Dictionary<int, int> deadZones = new Dictionary<int, int>();

        public bool AxisModeAbsolute { get; set; }

        /// <summary>
        /// Like SetDeadZone, this only records the value per object and ignores how; DirectInput
        /// scales axis readings to the range, but here the axes stay at zero.
        /// </summary>
        public void SetRange(ParameterHow how, int obj, InputRange range)
        {
            ranges[obj] = range;
        }

        public void SetDeadZone(ParameterHow how, int obj, int deadZone)
        {
            deadZones[obj] = deadZone;
        }
    }

    /// <summary>
    /// A DirectInput device; with no hardware it has no objects and its state never moves.
    /// </summary>
    public class Device : IDisposable
    {
        private bool acquired;

        public Device(Guid instanceGuid)
        {
            DeviceInformation = new DeviceInstance { InstanceGuid = instanceGuid, InstanceName = string.Empty, ProductName = string.Empty };
            Properties = new DeviceProperties();
            Objects = new List<DeviceObjectInstance>();
        }

        public DeviceInstance DeviceInformation { get; private set; }
        public DeviceProperties Properties { get; private set; }
        public List<DeviceObjectInstance> Objects { get; private set; }
        public DeviceCaps Caps { get; private set; }
        public JoystickState CurrentJoystickState { get; private set; }

        /// <summary>
        /// The window handle and flags are ignored in this stub, while DirectInput uses this call
        /// to set how the device is shared with other applications.
        /// </summary>
        public void SetCooperativeLevel(IntPtr window, CooperativeLevelFlags flags)
        {
        }

        /// <summary>
        /// Ignored in this stub, while DirectInput uses the format to lay out the state it returns.
        /// </summary>
        public void SetDataFormat(DeviceDataFormat format)
        {
        }

        public void Acquire()
        {
            acquired = true;
        }

        public void Unacquire()
        {
            acquired = false;
        }

        /// <summary>
        /// Apart from the acquired check, this refreshes nothing: the state stays as constructed,
        /// while DirectInput reads new values from the device.
        /// </summary>
        public void Poll()
        {
            if (!acquired)
                throw new InvalidOperationException("device not acquired");
        }

        public void Dispose()
        {
            acquired = false;
        }
    }
}
