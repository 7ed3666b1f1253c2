// Stand-in for the FTDI D2XX driver (ftd2xx) that IoDeviceLibrary.Devices.FtdiDevice drives, which
// neither a package nor this machine provides. It lists the FTDI chips set in Devices (none by
// default), opens them by index and answers the MPSSE byte stream of the I2C code: a bad opcode
// is echoed as 0xFA and the opcode, a byte read (0x20/0x24 length) returns that many 0x00 bytes,
// a bit read (0x22/0x26) one 0x00 byte (an ACK) and a GPIO read (0x81/0x83) the last value set.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;

    public static class FtdiDriverStandIn
    {
        public sealed class Node
        {
            public string Description { get; set; }
            public string SerialNumber { get; set; }
            public int Type { get; set; }
            public uint ID { get; set; }
            public uint LocId { get; set; }
            public uint Flags { get; set; }
        }

        private sealed class Handle
        {
            public readonly Queue<byte> Input = new Queue<byte>();
            public byte Low;
            public byte High;
        }

        private static readonly Dictionary<IntPtr, Handle> handles = new Dictionary<IntPtr, Handle>();
        private static int nextHandle = 1;

        /// <summary>The chips the driver lists.</summary>
        public static List<Node> Devices { get; } = new List<Node>();

        public static IntPtr Open(int index)
        {
            lock (handles)
            {
                if (index < 0 || index >= Devices.Count) throw new InvalidOperationException("FT_DEVICE_NOT_FOUND");
                IntPtr handle = new IntPtr(nextHandle++);
                handles[handle] = new Handle();
                return handle;
            }
        }

        public static void Close(IntPtr handle)
        {
            lock (handles) handles.Remove(handle);
        }

        public static bool IsOpen(IntPtr handle)
        {
            lock (handles) return handles.ContainsKey(handle);
        }

        public static void Write(IntPtr handle, byte[] data)
        {
            lock (handles)
            {
                Handle h;
                if (!handles.TryGetValue(handle, out h)) throw new InvalidOperationException("FT_INVALID_HANDLE");
                int i = 0;
                while (i < data.Length)
                {
                    byte opcode = data[i++];
                    switch (opcode)
                    {
                        case 0x80: h.Low = data[i]; i += 2; break;
                        case 0x82: h.High = data[i]; i += 2; break;
                        case 0x81: h.Input.Enqueue(h.Low); break;
                        case 0x83: h.Input.Enqueue(h.High); break;
                        case 0x86: i += 2; break;
                        case 0x8A: case 0x8B: case 0x8C: case 0x8D: case 0x97: case 0x87: break;
                        case 0x20: case 0x24:
                            {
                                int count = (data[i] | (data[i + 1] << 8)) + 1;
                                i += 2;
                                for (int n = 0; n < count; n++) h.Input.Enqueue(0x00);
                                break;
                            }
                        case 0x22: case 0x26: i += 1; h.Input.Enqueue(0x00); break;
                        case 0x10: case 0x11:
                            i += (data[i] | (data[i + 1] << 8)) + 3;
                            break;
                        case 0x12: case 0x13: i += 2; break;
                        default: h.Input.Enqueue(0xFA); h.Input.Enqueue(opcode); break;
                    }
                }
            }
        }

        /// <summary>Reads up to count bytes (all waiting bytes when count is negative).</summary>
        public static byte[] Read(IntPtr handle, int count)
        {
            lock (handles)
            {
                Handle h;
                if (!handles.TryGetValue(handle, out h)) throw new InvalidOperationException("FT_INVALID_HANDLE");
                int n = count < 0 ? h.Input.Count : Math.Min(count, h.Input.Count);
                byte[] data = new byte[n];
                for (int i = 0; i < n; i++) data[i] = h.Input.Dequeue();
                return data;
            }
        }
    }
}
