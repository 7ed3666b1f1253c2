/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320) over any sequence whose elements
 * convert to bytes. The constructor precomputes a 256-entry lookup table once per instance. Get
 * then folds the sequence through that table, one byte at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;


namespace IoDeviceLibrary.Protocol.Teensy.Common
{
    [ComVisible(false)]
    public class Crc32
    {
        private const uint s_generator = 0xEDB88320;

        private readonly uint[] m_checksumTable;

        public Crc32()
        {
            // Each entry i is the register after shifting i right eight times, XORing in the
            // polynomial whenever the bit shifted out is 1.
            m_checksumTable = Enumerable.Range(0, 256).Select(i =>
            {
                uint tableEntry = (uint)i;
                for (int j = 0; j < 8; ++j)
                {
                    tableEntry = ((tableEntry & 1) != 0)
                        ? s_generator ^ (tableEntry >> 1)
                        : (tableEntry >> 1);
                }
                return tableEntry;
            }).ToArray();
        }

        public uint Get<T>(IEnumerable<T> byteStream)
        {
            try
            {
                // The register starts at all ones, and each step indexes the table with its low
                // byte XOR the input byte, then XORs in the register shifted right 8. The result
                // is complemented at the end; for the ASCII bytes of "123456789" this gives
                // 0xCBF43926. Each element passes through Convert.ToByte, so a value above 255
                // raises OverflowException.
                return ~byteStream.Aggregate(
                    0xFFFFFFFF,
                   (checksumRegister, currentByte) =>
                        (m_checksumTable[(checksumRegister & 0xFF) ^ Convert.ToByte(currentByte)] ^ (checksumRegister >> 8)));
            }

            // ArgumentNullException is deliberately unhandled as it is a benign exception and indicates the caller has a bug
            catch (FormatException e) { throw new ApplicationException("Could not read the stream out as bytes.", e); }
            catch (InvalidCastException e) { throw new ApplicationException("Could not read the stream out as bytes.", e); }
            catch (OverflowException e) { throw new ApplicationException("Could not read the stream out as bytes.", e); }
        }
    }
}
