/*
 * Holds one snapshot of six double sensor readings and compares two snapshots field by field for
 * equality.
 */
using System;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
  [ComVisible(false)]
  public class ApbMonitor : IEquatable<ApbMonitor>
  {
    public double InputVdc { get; set; }
    public double InputIdc { get; set; }
    public double TempC { get; set; }
    public double Humidity { get; set; }
    public double Hall1 { get; set; }
    public double Hall2 { get; set; }

    public bool Equals(ApbMonitor otherMonitor)
    {
      if (otherMonitor == null) return false;
      // Each reading is compared with exact double equality, so values differing only by rounding
      // count as unequal, and a NaN reading makes the snapshots unequal, even to themselves.
      return (this.InputVdc == otherMonitor.InputVdc 
              && this.InputIdc == otherMonitor.InputIdc 
              && this.TempC == otherMonitor.TempC 
              && this.Humidity == otherMonitor.Humidity 
              && this.Hall1 == otherMonitor.Hall1
              && this.Hall2 == otherMonitor.Hall2);
    }
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
