/*
 * Severity levels as powers of two, from Critical at 1 to OK at 8.
 */
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public enum TelvotecStatusType
    {
        Critical=1,
        Error=2,
        Warning=4,
        OK=8
    }
}
