using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Battery Charger Device IO type
    /// </summary>
    [ComVisible(false)]
    public enum MeanwellModelType : byte
    {
        /// <summary>112V, 3KW</summary>
        TN_3000_112 = 0,

        /// <summary>124V, 3KW</summary>
        TN_3000_124 = 1,

        /// <summary>148V, 3KW</summary>
        TN_3000_148 = 2,

        /// <summary>212V, 3KW</summary>
        TN_3000_212 = 3,

        /// <summary>224V, 3KW</summary>
        TN_3000_224 = 4,

        /// <summary>248V, 3KW</summary>
        TN_3000_248 = 5,

        /// <summary>112V, 1.5KW</summary>
        TN_1500_112 = 6,

        /// <summary>124V, 1.5KW</summary>
        TN_1500_124 = 7,

        /// <summary>148V, 1.5KW</summary>
        TN_1500_148 = 8,

        /// <summary>212V, 1.5KW</summary>
        TN_1500_212 = 9,

        /// <summary>224V, 1.5KW</summary>
        TN_1500_224 = 10,

        /// <summary>248V, 1.5KW</summary>
        TN_1500_248 = 11,

        /// <summary>unknown</summary>
        unknown = 255
    }
}
