/*
 * Parses one multicast DNS reply into the discovery response fields inside the constructor. It
 * throws when the packet is too short, is a query rather than a response, or has no PTR answer for
 * the Axis service. It skips the question entries, then walks the answer, authority and additional
 * records as one run, taking the PTR instance name, the SRV port and an IPv4 address. readName
 * decodes each name, following compression pointers, and moves the caller's index past it. Finally
 * the instance label is split at its last " - ".
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

using CommonLibrary.Protocol;

namespace VideoStreamerLibrary.Protocol.Axis
{
    /// <summary>
    /// An Axis device's multicast DNS answer to AxisDeviceDiscovery's question. The service
    /// instance name ("AXIS M3045 - 00408C123456") gives the device name and MAC address, the SRV
    /// record the HTTP port, an A record the address (else the sender's address).
    /// </summary>
    [ComVisible(false)]
    public class AxisDiscoveryResponse : DiscoveryResponse
    {
        private const string SERVICE_NAME = "_axis-video._tcp.local";

        public AxisDiscoveryResponse(IPAddress ipAddress, byte[] data, int length)
            : base(ipAddress)
        {
            if (data == null || length < 12 || length > data.Length)
            {
                throw new ArgumentException("Invalid data");
            }
            // Byte 2 holds the QR bit (0x80) of the DNS flags, and 0 marks a query, such as
            // another host's own discovery question.
            if ((data[2] & 0x80) == 0)
            {
                throw new FormatException("Not a DNS response");
            }
            int questions = (data[4] << 8) | data[5];
            // The answer, authority and additional counts are added together, so a record is used
            // whichever section carries it.
            int records = ((data[6] << 8) | data[7]) + ((data[8] << 8) | data[9]) + ((data[10] << 8) | data[11]);
            int index = 12;
            for (int i = 0; i < questions; i++)
            {
                readName(data, length, ref index);
                // Each question ends with a 2-byte type and a 2-byte class, which are skipped
                // without being read.
                index += 4;
            }
            string instance = null;
            for (int i = 0; i < records && index < length; i++)
            {
                string name = readName(data, length, ref index);
                if (index + 10 > length)
                {
                    break;
                }
                int type = (data[index] << 8) | data[index + 1];
                // After the name, a record has type (2), class (2), TTL (4) and data length (2),
                // which is why 10 bytes are checked and then skipped.
                int dataLength = (data[index + 8] << 8) | data[index + 9];
                index += 10;
                int end = index + dataLength;
                if (end > length)
                {
                    break;
                }
                if (type == 12 && string.Equals(name, SERVICE_NAME, StringComparison.OrdinalIgnoreCase))
                {
                    int pointer = index;
                    // A separate pointer is used so that the record's data length, not the end of
                    // the name, decides where the next record starts.
                    instance = readName(data, length, ref pointer);
                }
                else if (type == 33 && dataLength >= 6)
                {
                    // SRV data is priority, weight, port and target, so the port is bytes 4 and 5;
                    // it is used as both the control port and the stream port.
                    ControlPort = (data[index + 4] << 8) | data[index + 5];
                    StreamPort = ControlPort;
                }
                else if (type == 1 && dataLength == 4)
                {
                    // A later A record replaces an earlier one.
                    IpAddress = new IPAddress(new byte[] { data[index], data[index + 1], data[index + 2], data[index + 3] }).ToString();
                }
                index = end;
            }
            if (instance == null)
            {
                throw new FormatException("No " + SERVICE_NAME + " answer");
            }
            // Only the first dot-separated label of the instance name is kept.
            string label = instance.Split('.')[0];
            int separator = label.LastIndexOf(" - ", StringComparison.Ordinal);
            DeviceName = separator < 0 ? label : label.Substring(0, separator);
            // For "Camera - 00408c0a0b0c", separator is 6, DeviceName is "Camera" and MacAddress
            // is "00408C0A0B0C"; with no " - " the whole label is the name and the MAC is empty.
            MacAddress = separator < 0 ? string.Empty : label.Substring(separator + 3).Trim().ToUpperInvariant();
            DeviceDescription = label;
        }

        /// <summary>Reads a (possibly compressed) DNS name; index ends after the name.</summary>
        private static string readName(byte[] data, int length, ref int index)
        {
            List<string> labels = new List<string>();
            int position = index;
            bool jumped = false;
            // hops limits the loop to 64 steps, so pointers that point back into a loop end the
            // read instead of spinning forever.
            for (int hops = 0; position < length && hops < 64; hops++)
            {
                int count = data[position];
                if (count == 0)
                {
                    position++;
                    break;
                }
                if ((count & 0xC0) == 0xC0)
                {
                    if (position + 1 >= length)
                    {
                        break;
                    }
                    if (!jumped)
                    {
                        // Only the first pointer sets index, because the name ends two bytes after
                        // that pointer whatever the chain reads later.
                        index = position + 2;
                    }
                    jumped = true;
                    // The low 14 bits are an offset from the start of the message; for example
                    // 0xC0 0x0C jumps to offset 12, the first question's name.
                    position = ((count & 0x3F) << 8) | data[position + 1];
                    continue;
                }
                // A label that runs past length stops the read and returns the labels read so far.
                if (position + 1 + count > length)
                {
                    break;
                }
                labels.Add(Encoding.UTF8.GetString(data, position + 1, count));
                position += 1 + count;
            }
            if (!jumped)
            {
                index = position;
            }
            return string.Join(".", labels);
        }
    }
}
