/*
 * Carrier identity payload: mcc and mnc held as strings, an integer pcs and a name, with no JSON
 * attributes to fix the key names.
 */
using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Pepwave.DTO.RequestPayloads
{
    [ComVisible(false)]
    public class Carrier_Obj
    {
        public string mcc { get; set; }
        public string mnc { get; set; }
        public int pcs { get; set; }
        public string name { get; set; }
    }
}
