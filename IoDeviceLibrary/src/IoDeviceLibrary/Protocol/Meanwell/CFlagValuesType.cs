using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Meanwell C flag-values enumerated type
    /// </summary>
    [ComVisible(false)]
    [System.Flags]
    public enum CFlagValuesType : uint
    {
        /// <summary>
        /// none
        /// </summary>
        none = 0,
        /// <summary>M22</summary>
        Power_Off = 0x4000,

        /// <summary>M19</summary>
        Power_On = 0x2000,

        /// <summary>M13</summary>
        unknown13 = 0x1000,

        /// <summary>M12</summary>
        unknown12 = 0x0800,

        /// <summary>M11</summary>
        unknown11 = 0x0400,

        /// <summary>M10</summary>
        unknown10 = 0x0200,

        /// <summary>M09</summary>
        unknown9 = 0x0100,

        /// <summary>M08</summary>
        unknown8 = 0x0080,

        /// <summary>M07</summary>
        unknown7 = 0x0040,

        /// <summary>M06</summary>
        unknown6 = 0x0020,

        /// <summary>M05</summary>
        unknown5 = 0x0010,

        /// <summary>M04</summary>
        unknown4 = 0x1008,

        /// <summary>M02</summary>
        unknown3 = 0x0004,

        /// <summary>M01</summary>
        unknown2 = 0x0002,

        /// <summary>M00</summary>
        unknown1 = 0x0001
    }
}
