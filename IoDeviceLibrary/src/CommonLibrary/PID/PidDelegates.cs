/*
 * Delegates that read or write a single double value.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.PID
{
    [ComVisible(false)]
    public delegate double GetDouble();

    [ComVisible(false)]
    public delegate void SetDouble(double value);
}
